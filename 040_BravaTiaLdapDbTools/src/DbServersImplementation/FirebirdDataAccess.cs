/*
 * Opens Firebird connections for FirebirdServerDb, and logs a failed open instead of throwing it.
 */
using NLog;
using System;
using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;
using BravaTia.Ldap.DbTools.Interface;

namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    internal class FirebirdDataAccess : IDataAccess
    {
        private static readonly Logger Logger = Tools.GetDefaultLogger();
        public DbConnection GetConnection(string connectionString)
        {
            FbConnection connection = null;
            try
            {
                connection = new FirebirdSql.Data.FirebirdClient.FbConnection(connectionString);
                connection.Open();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Openning a connection for Firebird db has failed");
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            // After a failed open the caller gets either a closed, disposed connection, or null if
            // the constructor itself threw, so callers have to check the connection's state.
            return connection;
        }
    }
}
