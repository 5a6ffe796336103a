/*
 * Holds only an account id as this platform's whole credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class GoogleAnalyticsCredentials
    {
        public string AccountId { get; set; }
    }
}
