/*
 * Holds only a project id as this platform's whole credential set.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class FirebaseCredentials
    {
        public string ProjectId { get; set; }
    }
}
