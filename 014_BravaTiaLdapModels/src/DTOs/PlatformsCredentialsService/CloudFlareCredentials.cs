/*
 * Holds an account id and an API token as one platform's credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class CloudFlareCredentials
    {
        public string AccountId { get; set; }
        public string ApiToken { get; set; }
    }
}
