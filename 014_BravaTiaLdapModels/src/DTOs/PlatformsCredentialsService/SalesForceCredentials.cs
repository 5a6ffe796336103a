/*
 * Holds a consumer key and secret, a profile id, and a username and password as one credential
 * set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class SalesForceCredentials
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public string ProfileId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
