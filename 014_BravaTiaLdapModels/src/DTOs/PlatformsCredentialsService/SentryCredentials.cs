/*
 * Holds OrgSlug and an access token as this platform's credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class SentryCredentials
    {
        public string OrgSlug { get; set; } 
        public string AccessToken { get; set; }
    }
}
