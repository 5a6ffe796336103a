/*
 * Holds an authentication token, a SaaS flag and a host URL; the URL defaults to the public GitLab
 * address.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class GitLabCredentials
    {
        public bool SaasMode { get; set; }
        public string AuthenticationToken { get; set; }
        public string HostUrl { get; set; } = "https://gitlab.com";
    }
}
