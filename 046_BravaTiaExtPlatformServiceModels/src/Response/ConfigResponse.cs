/*
 * Configuration reply: server address, user, password and an ACL flag.
 */
namespace BravaTia.ExtPlatformService.Models.Response
{
    public class ConfigResponse : BaseApiResponse
    {
        public string Address { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool UseAcl { get; set; }
    }
}
