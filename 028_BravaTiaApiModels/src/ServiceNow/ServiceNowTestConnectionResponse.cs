/*
 * Reports whether a ServiceNow connection test found the product licensed, with ToString
 * serializing the result to JSON.
 */
using Newtonsoft.Json;
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ApiModels.ServiceNow
{
    public class ServiceNowTestConnectionResponse : IApiResponse
    {
        public bool IsServiceNowLicensed { get; set; }
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
