namespace BravaTia.ExtPlatformService.Models.Request
{
    /// <summary>
    /// A ServiceNow instance and the Basic credentials to test against it.
    /// </summary>
    public class ConnectionTestRequest
    {
        public string ServiceUrl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
