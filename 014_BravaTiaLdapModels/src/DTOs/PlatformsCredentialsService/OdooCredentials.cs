/*
 * Holds a company URL, database name, username and password as one credential set for this
 * platform.
 */
namespace BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService
{
    public class OdooCredentials
    {
        public string CompanyUrl { get; set; }
        public string DbName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
