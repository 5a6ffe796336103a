/*
 * Extends the base response with three flags, one each for the Google, Firebase and Azure
 * credentials; each is false until a caller sets it.
 */
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class CheckCredentialsDto : BaseResponse
    {
        public bool GoogleCredentials { get; set; }
        public bool FirebaseCredentials { get; set; }
        public bool AzureCredentials { get; set; }
    }
}
