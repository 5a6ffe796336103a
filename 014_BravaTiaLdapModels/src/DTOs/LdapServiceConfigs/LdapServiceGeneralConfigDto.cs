/*
 * Adds the LDAP service host and web listener settings to the Jalderen connection settings.
 */
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.DTOs.LdapServiceConfigs
{
    public class LdapServiceGeneralConfigDto: JalderenConnectionServiceConfigDto
    {
        public string LdapServiceHost { get; set; }
        public KesterelConfig Kestrel { get; set; }

        /// <summary>
        /// Builds the same text as the inherited ToString, likewise without the password.
        /// </summary>
        public string GetJalderenConfigString() => $"JalderenServiceHost={JalderenServiceHost},JalderenServicePort={JalderenServicePort},JalderenUserName={JalderenUserName}";
    }
}
