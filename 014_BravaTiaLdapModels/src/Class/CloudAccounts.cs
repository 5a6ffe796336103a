/*
 * JSON wrapper whose "customers" array deserializes into a list of CloudAccount.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BravaTia.Ldap.Models.Class
{
    public class CloudAccounts
    {
        [JsonProperty("customers")]
        public List<CloudAccount> Customers { get; set; } 
    }
}
