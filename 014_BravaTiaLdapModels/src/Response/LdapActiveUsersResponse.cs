/*
 * A plain list of user strings, without any error fields.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Response
{
    public class LdapActiveUsersResponse
    {
        public List<string> Users { get; set; }
    }
}
