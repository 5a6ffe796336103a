/*
 * Pairs a domain with a personal token as one platform's credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class BuddyCredentials
    {
        public string Domain { get; set; }
        public string PersonalToken { get; set; }
    }
}
