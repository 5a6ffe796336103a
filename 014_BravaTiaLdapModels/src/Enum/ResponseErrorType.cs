namespace BravaTia.Ldap.Models.Enum
{
    public enum ResponseErrorType
    {
        /// <summary>
        /// Numbers start at 1.
        /// </summary>
        General = 1,
        MissingJobChunks = 2,
        SyncNameAlreadyExists = 3,        
        AnotherLdapServicePendingApproval = 4
    }
}
