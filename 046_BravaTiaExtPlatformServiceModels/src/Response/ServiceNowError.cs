namespace BravaTia.ExtPlatformService.Models.Response
{
    /// <summary>
    /// ServiceNow's REST error: {"error": {"message": ..., "detail": ...}, "status": "failure"}.
    /// </summary>
    public class ServiceNowError
    {
        public ServiceNowErrorDetails Error { get; set; }
        public string Status { get; set; }
    }

    public class ServiceNowErrorDetails
    {
        public string Message { get; set; }
        public string Detail { get; set; }
    }
}
