/*
 * Holds OrgId and an API key as this platform's credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class JiraCredentials
    {
        public string OrgId { get; set; }
        public string ApiKey { get; set; }
    }
}
