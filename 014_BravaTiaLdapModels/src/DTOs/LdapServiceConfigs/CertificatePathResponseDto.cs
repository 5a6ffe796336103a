/*
 * Error response extended with a certificate path.
 */
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.DTOs.LdapServiceConfigs
{
    public class CertificatePathResponseDto : ErrorResponse
    {
        public string CertificatePath { get; set; }
    }
}
