/*
 * Holds the login, domain, base node and port for one directory connection; Port defaults to 389,
 * the standard LDAP port.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class AwsDirectoryCredentials
    {
        public string Domain { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string NodeBase { get; set; }
        public int Port { get; set; } = 389;
    }
}
