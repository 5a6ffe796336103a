/*
 * Wraps a single GenericResponse in its Response property.
 */
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.Request
{
    public class LdapApproveResponse
    {
        public GenericResponse Response { get; set; }
    }
}
