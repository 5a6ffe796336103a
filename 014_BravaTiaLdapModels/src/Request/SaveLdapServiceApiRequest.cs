/*
 * Request body that carries only the LDAP service API host.
 */
namespace BravaTia.Ldap.Models.Request
{
    public class SaveLdapServiceApiRequest
    {
        public string LdapServiceHost { get; set; }
    }
}
