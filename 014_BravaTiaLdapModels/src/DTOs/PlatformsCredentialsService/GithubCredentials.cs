/*
 * Holds an authentication token, a cloud flag and a host URL; the URL defaults to the public
 * GitHub API address.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class GithubCredentials
    {
        public bool CloudMode { get; set; }
        public string AuthenticationToken { get; set; }
        public string HostUrl { get; set; } = "https://api.github.com";
    }
}
