/*
 * Carries an LDAP job's status as a bare integer code.
 */
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ApiModels.Ldap
{
    public class LdapJobStatusResponse : IApiResponse
    {
        public int Status { get; set; }
    }
}
