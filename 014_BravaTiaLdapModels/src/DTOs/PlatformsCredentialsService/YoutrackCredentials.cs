/*
 * Holds a company URL and an access token as this platform's credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class YoutrackCredentials
    {
        public string CompanyUrl { get; set; }
        public string AccessToken { get; set; }
    }
}
