/*
 * Host, port and credentials for the Jalderen service connection.
 */
namespace BravaTia.Ldap.Models.DTOs.LdapServiceConfigs
{
    public class JalderenConnectionServiceConfigDto
    {
        public string JalderenServiceHost { get; set; }
        public int JalderenServicePort { get; set; }
        public string JalderenUserName { get; set; }
        public string JalderenPassword { get; set; }
        /// <summary>
        /// Leaves out JalderenPassword, so logged text never shows it.
        /// </summary>
        public override string ToString()=> $"JalderenServiceHost={JalderenServiceHost},JalderenServicePort={JalderenServicePort},JalderenUserName={JalderenUserName}";
    }
}
