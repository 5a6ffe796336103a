/*
 * Adds the MySQL database name to the shared credentials and opens MySqlConnector connections.
 */
using MySqlConnector;
using NLog;
using BravaTia.Ldap.DbTools.Interface;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    internal class MySqlConnectionCredentials : AbstractConnectionCredentials
    {
        public string DbName { get; set; }
    }

    internal class MySqlDataAccess : IDataAccess
    {
        public System.Data.Common.DbConnection GetConnection(string connectionString)
        {
            var conn = new MySqlConnection(connectionString);
            // Should raise an exception if any fails
            conn.Open();
            // Only an opened connection comes back, and the caller owns it.
            return conn;
        }
    }
}
