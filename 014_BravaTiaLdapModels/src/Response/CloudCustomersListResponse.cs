/*
 * List of customer strings, serialized by Newtonsoft.Json under the "customers" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Response
{
    public class CloudCustomersListResponse
    {
        [JsonProperty("customers")]
        public IList<string> Customers { get; set; }
    }
}
