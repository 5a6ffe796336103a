/*
 * Supplies the SQL Server credential fields: database name, encryption and server-certificate
 * trust. A data-access class turns a connection string into an already opened SqlConnection.
 */
using System;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using BravaTia.Ldap.DbTools.Interface;
using Version = System.Version;
using SMO = Microsoft.SqlServer.Management.Smo;
using NLog;

namespace BravaTia.Ldap.DbTools.DbServersImplementation;

internal class SqlServerConnectionCredentials : AbstractConnectionCredentials
{
    public string DbName { get; set; }
    public bool EncryptConnection { get; set; }
    public bool TrustServerCertificate { get; set; }
}

internal class SqlServerDataAccess : IDataAccess
{
    private static readonly Logger Logger = Tools.GetDefaultLogger();
    /// <summary>
    /// Returns an open connection that the caller must dispose; an open failure is logged at debug
    /// level and rethrown.
    /// </summary>
    public DbConnection GetConnection(string connectionString)
    {
        SqlConnection connection = null;
        try
        {
            connection = new SqlConnection(connectionString);
            connection.Open();
        }
        catch (System.Exception ex)
        {
            Logger.Debug("Openning a connection for sql server db has failed");
            throw ex;
        }

        return connection;
    }
}
