/*
 * Holds an Okta client ID and a Base64-encoded JSON web key, which ClientJwk decodes as UTF-8 on
 * every read.
 */
using System;
using System.Text;

namespace BravaTia.Ldap.Okta
{
    public class OktaCredentials
    {
        public string ClientId { get; set; }
        public string Base64EncodedClientJwk { get; set; }

        public string ClientJwk => Encoding.UTF8.GetString(Convert.FromBase64String(Base64EncodedClientJwk));
    }
}
