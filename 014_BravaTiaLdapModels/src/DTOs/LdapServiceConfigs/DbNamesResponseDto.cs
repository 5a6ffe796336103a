/*
 * Error response extended with a list of database names.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.DTOs.LdapServiceConfigs
{
    public class DbNamesResponseDto : ErrorResponse
    {
        public IList<string> Items { get; set; }
    }
}
