/*
 * Adds a numeric CredentialId to the platform credentials DTO and keeps every inherited field.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class PlatformCredentialsExtendedDto : PlatformsCredentialsDto
    {
        public int CredentialId { get; set; }
    }
}
