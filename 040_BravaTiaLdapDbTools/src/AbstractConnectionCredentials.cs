/*
 * Holds the user name, password, server and port shared by each database's credentials type.
 */
namespace BravaTia.Ldap.DbTools 
{
    internal class AbstractConnectionCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public string Port { get; set; }
    }
}
