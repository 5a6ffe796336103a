namespace BravaTia.Ldap.Models.Enum
{
    /// <summary>
    /// HTTP method of a request to the BravaTia server.
    /// </summary>
    public enum RequestType
    {
        GET = 1,
        POST = 2
    }
}
