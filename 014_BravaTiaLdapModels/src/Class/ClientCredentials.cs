/*
 * Holds one set of client credentials with their creation time, cloud location and client type;
 * every value is a plain settable property.
 */
using System;

namespace BravaTia.Ldap.Models.Class
{
    public class ClientCredentials
    {
        public DateTime DateCreated { get; set; }
        public string CloudLocation { get; set; }
        public string ClientType { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Secret { get; set; }
    }
}
