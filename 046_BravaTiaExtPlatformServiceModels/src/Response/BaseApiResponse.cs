using BravaTia.ExtPlatformService.Models.Enum;
using Newtonsoft.Json;

namespace BravaTia.ExtPlatformService.Models.Response
{
    /// <summary>
    /// The service's answer to its callers, and the status it reports to the BravaTia server.
    /// </summary>
    public class BaseApiResponse
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }
        public ResponseError ErrorCode { get; set; }
        public string Message { get; set; }
        public int SyncId { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
