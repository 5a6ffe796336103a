/*
 * Holds a single API key as this platform's whole credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class SmartsheetCredentials
    {
        public string ApiKey { get; set; }
    }
}
