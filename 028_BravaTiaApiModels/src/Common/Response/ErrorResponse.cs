/*
 * Carries a list of API error messages and an HTTP status code, and renders itself as JSON through
 * Newtonsoft's serializer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace BravaTia.ApiModels.Common.Response
{
    public class ErrorResponse : IApiResponse
    {
        public List<string> ErrorMessages { get; set; } = new List<string>();
        /// <summary>
        /// False when the list is null or empty, so assigning null to ErrorMessages does not throw
        /// here.
        /// </summary>
        public bool HasError => ErrorMessages != null && ErrorMessages.Any();
        public HttpStatusCode ErrorStatusCode { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
