namespace BravaTia.ExtPlatformService.Models.Response
{
    /// <summary>
    /// ServiceNow's REST reply: {"result": {"message": ...}}.
    /// </summary>
    public class ServiceNowResponse
    {
        public ServiceNowResult result { get; set; }
    }

    public class ServiceNowResult
    {
        public string message { get; set; }
    }
}
