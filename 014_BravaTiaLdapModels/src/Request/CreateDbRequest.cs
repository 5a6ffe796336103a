/*
 * JSON body naming a customer, read from the lowercase customerName key.
 */
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Request
{
    public class CreateDbRequest
    {
        [JsonProperty("customerName")]
        public string CustomerName { get; set; }
    }
}
