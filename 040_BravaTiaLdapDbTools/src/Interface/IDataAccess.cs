/*
 * Abstraction that opens a database connection from a connection string.
 */
using System.Data.Common;

namespace BravaTia.Ldap.DbTools.Interface
{
    interface IDataAccess
    {
        DbConnection GetConnection(string connectionString);
    }
}
