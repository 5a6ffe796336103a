/*
 * JSON model of one cloud account, read with Newtonsoft.Json. CustomerName maps to the "accountId"
 * key, not to a customerName key.
 */
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Class
{
    public class CloudAccount
    {
        [JsonProperty("accountId")]
        public string CustomerName { get; set; }

        [JsonProperty("dssUsed")]
        public bool DssUsed { get; set; }
        
        [JsonProperty("hasDssDb")]
        public bool HasDssDb { get; set; }
    }
}
