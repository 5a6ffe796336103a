/*
 * Implements the MySQL side of the database tool: it creates and drops the target schema, reads
 * and writes its recorded version, and runs versioned upgrade scripts. The constructor builds the
 * connection string that names the database, and QueryVersion, ExecuteScripts, UpdateVersion and
 * InsertVersion all connect through it. CreateDb and DeleteDb build their own connection string
 * without a database, so they work whether or not the schema exists. Each upgrade script runs in
 * its own transaction. The two event-argument classes carry statement details, which the statement
 * handler logs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using MySqlConnector;
using BravaTia.Ldap.DbTools.Interface;
using Version = System.Version;
using NLog;
using MySqlExceptions = MySqlConnector.MySqlException;
using ServerExceptions = System.Exception;
using static BravaTia.Ldap.DbTools.Tools;

namespace BravaTia.Ldap.DbTools.DbServersImplementation;

/// <summary>
/// Event data for one executed script statement; the read-only properties forward to the text, line
/// and position fields of Statement.
/// </summary>
public class MySqlScriptEventArgs : EventArgs
{
    internal ScriptStatement Statement { get; set; }

    public string StatementText => Statement.text;

    //
    // Summary:
    //     Gets the line number where the statement exists
    public int Line => Statement.line;

    //
    // Summary:
    //     Gets the relative byte position within the script
    public int Position => Statement.position;
}

/// <summary>
/// Adds the thrown exception and an Ignore flag to the statement data; Ignore starts as false.
/// </summary>
public class MySqlScriptErrorEventArgs : MySqlScriptEventArgs
{
    //
    // Summary:
    //     Gets the exception thrown during execution
    public Exception Exception { get; }

    //
    // Summary:
    //     Gets or sets whether the exception should be ignored or not If true, the exception
    //     will be ignored and the script will continue executing
    public bool Ignore { get; set; }

    public MySqlScriptErrorEventArgs(Exception exception)
    {
        Exception = exception;
    }
}

internal class MySqlServerDb : DbServerBase
{
    /// <summary>
    /// Used by ExecuteScripts to derive each script's target version from its file name.
    /// </summary>
    protected override VersionComparer VerComparer { get; } = new VersionComparer('m');

    /// <summary>
    /// Kept separately from the base LdapServiceVersion; ExecuteScripts uses it to stop at newer
    /// scripts and UpdateVersion stamps it into the database.
    /// </summary>
    private readonly Version _ldapServiceVersion;
    private readonly AbstractConnectionCredentials _connectionStr;
    private readonly bool _allowMySqlNoneSsl;
    private static readonly Logger Logger = GetDefaultLogger();

    /// <summary>
    /// Only credentials whose runtime type is exactly MySqlConnectionCredentials are accepted; a
    /// subclass fails the GetType comparison and gets the exception below.
    /// </summary>
    public MySqlServerDb(AbstractConnectionCredentials connectionStr, Version ldapServiceVersion, string scriptFolder, bool allowMySqlNoneSsl,
        string connectionString = null)
    {
        _ldapServiceVersion = ldapServiceVersion;
        LdapServiceVersion = ldapServiceVersion;
        ScriptFolder = scriptFolder;

        _connectionStr = connectionStr;
        // Must be assigned before UpdateConnectionString runs, because that method reads it to
        // decide the SSL mode.
        _allowMySqlNoneSsl = allowMySqlNoneSsl;

        if (connectionStr.GetType() == typeof(MySqlConnectionCredentials))
        {
            UpdateConnectionString(connectionStr);
        }
        else throw new Exception("Trying to create a new MySql server database, " +
                                 "Failed creating new object - no MySql server connection string found.");
    }

    /// <summary>
    /// Set once by UpdateConnectionString; it names the database and turns pooling off, and every
    /// version and script operation connects through it.
    /// </summary>
    private string ConnectionString { get; set; }

    protected override string DbType => "MySql";

    /// <summary>
    /// Drops the configured schema through a server-level connection, so the session is not bound
    /// to the database being removed.
    /// </summary>
    public override void DeleteDb()
    {
        var mysql = new MySqlDataAccess();
        var dbname = "";
        var cn = "";

        if (_connectionStr.GetType() == typeof(MySqlConnectionCredentials))
        {
            var credentials = (MySqlConnectionCredentials)_connectionStr;
            dbname = credentials.DbName;
            Logger.Debug("Building connection string while deleting MySql DB " + dbname);

            // Database is left unset on purpose, and DefaultCommandTimeout 0 removes the command
            // time limit so a large drop is not cut off.
            var connStr = new MySqlConnectionStringBuilder
            {
                Server = credentials.Server,
                Port = Convert.ToUInt32(credentials.Port),
                UserID = credentials.UserName,
                Password = credentials.Password,
                DefaultCommandTimeout = 0,
                IgnoreCommandTransaction = true,
                AllowUserVariables = true
            };
            if (_allowMySqlNoneSsl)
                connStr.SslMode = MySqlSslMode.None;

            cn = connStr.ToString();

            if (string.IsNullOrEmpty(cn))
            {
                throw new Exception("Connection string is empty or null while trying to delete Db " + dbname);
            }
        }


        using (var conn = (MySqlConnection)mysql.GetConnection(cn))
        {
            using (var cmd = new MySqlCommand { Connection = conn })
            {
                // GetConnection may hand back a connection that is already open; closing it first
                // keeps the Open call below from failing on an open connection.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                try
                {
                    conn.Open();
                }
                catch (MySqlExceptions e)
                {
                    throw new Exception(e.Message + " connection error while deleting data base " + dbname);
                }

                try
                {
                    // Backticks in the name are doubled so it stays one quoted identifier, for
                    // example a`b becomes `a``b`; IF EXISTS makes dropping a missing schema a
                    // no-op.
                    cmd.CommandText = "DROP DATABASE IF EXISTS `" + dbname.Replace("`", "``") + "`";
                    cmd.ExecuteNonQuery();
                }
                catch (MySqlExceptions ex)
                {
                    throw new Exception(ex.Message + " sql query error while deleting data base " + dbname);
                }
            }
        }
    }

    /// <summary>
    /// Same connection pattern as DeleteDb, but creates the schema and can optionally empty the
    /// entity tables.
    /// </summary>
    public override void CreateDb(bool clearEntitiesRelations = false)
    {
        var mysql = new MySqlDataAccess();
        var dbname = "";
        var cn = "";

        if (_connectionStr.GetType() == typeof(MySqlConnectionCredentials))
        {
            var credentials = (MySqlConnectionCredentials)_connectionStr;
            dbname = credentials.DbName;
            Logger.Debug("Building connection string while creating empty MySql DB " + dbname);

            var connStr = new MySqlConnectionStringBuilder
            {
                Server = credentials.Server,
                Port = Convert.ToUInt32(credentials.Port),
                UserID = credentials.UserName,
                Password = credentials.Password,
                DefaultCommandTimeout = 0,
                IgnoreCommandTransaction = true,
                AllowUserVariables = true
            };
            if (_allowMySqlNoneSsl)
                connStr.SslMode = MySqlSslMode.None;

            cn = connStr.ToString();

            if (string.IsNullOrEmpty(cn))
            {
                throw new Exception("Connection string is empty or null while trying to create Db " + dbname);
            }
        }


        using (var conn = (MySqlConnection)mysql.GetConnection(cn))
        {
            using (var cmd = new MySqlCommand { Connection = conn })
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                try
                {
                    conn.Open();
                }
                catch (MySqlExceptions e)
                {
                    throw new Exception(e.Message + " connection error while creating data base " + dbname);
                }

                try
                {
                    // IF NOT EXISTS lets the call repeat against an existing schema without error,
                    // which matters when clearEntitiesRelations is used on an existing database.
                    cmd.CommandText = "CREATE DATABASE IF NOT EXISTS `" + dbname.Replace("`", "``") + "`";
                    cmd.ExecuteNonQuery();

                    if (clearEntitiesRelations)
                    {
                        try
                        {
                            // Rows in t_sync_entities are deleted before rows in t_entities.
                            cmd.CommandText = "DELETE FROM `" + dbname.Replace("`", "``") + "`.t_sync_entities";
                            cmd.ExecuteNonQuery();

                            cmd.CommandText = "DELETE FROM `" + dbname.Replace("`", "``") + "`.t_entities";
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            Logger.Warn(e, $"Unable to delete data from `{dbname}`.t_sync_entitie, `{dbname}`.t_entities");
                        }
                    }
                }
                catch (MySqlExceptions ex)
                {
                    // Only the message of the MySQL error is carried into the new exception.
                    throw new Exception(ex.Message + " sql query error while creating data base " + dbname);
                }
            }
        }
    }

   
    /// <summary>
    /// Starts at startIndex in UpgradeScripts, which is ordered oldest to newest, and stops at the
    /// first script whose target version exceeds the service version. For example, with scripts for
    /// 1.1, 1.2 and 2.0 and a service version of 1.2, the first two run and the loop breaks at 2.0.
    /// </summary>
    public override async Task ExecuteScripts(int startIndex)
    {
        Logger.Debug("Starting running upgrade scripts for sql server db.");

        MySqlConnection conn = null;
        MySqlTransaction transaction = null;

        using (conn = (MySqlConnection)new MySqlDataAccess().GetConnection(ConnectionString))
        {
            try
            {
                // the upgrade scripts list is ordered from oldest version to newest
                for (int i = startIndex; i < UpgradeScripts.Count; i++)
                {
                    var scriptName = UpgradeScripts[i];
                    var targetVersion = VerComparer.GetTargetVersion(scriptName);

                    if (targetVersion <= _ldapServiceVersion)
                    {
                        Logger.Info("Start running script name {0}", scriptName);

                        var sqlscript = Tools.ReadScript("MySql", scriptName, ScriptFolder);

                        var script = new MySqlScript(conn, sqlscript);
                        // Each executed statement is logged with its line and position, so a
                        // failing script can be traced.
                        script.StatementExecuted += MySqlScriptOnStatementExecuted;
                        // The transaction starts only after the script is read, and it is
                        // committed once per script. Scripts committed earlier stay applied if a
                        // later one fails.
                        transaction = conn.BeginTransaction();
                        script.Execute();
                        transaction.Commit();
                        // Clearing the reference after commit means the catch block rolls back
                        // only a transaction that is still open.
                        transaction = null;

                        Logger.Info("Finished running script {0}.", scriptName);
                    }
                    else
                    {
                        // the rest of the scripts are irrelevant
                        Logger.Debug("Not running script name: {0} because it is irrelevant to Ldap Service release {1}", scriptName, _ldapServiceVersion);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error occurred during script execution.Stopping Upgrade process...");

                // The null check covers failures outside a transaction, such as reading a script
                // file or parsing its target version.
                transaction?.Rollback();

                // A bare throw keeps the original exception and its stack for the caller.
                throw; // rethrows current exception
            }

            Logger.Debug("Connection to my sql closed. Finished running upgarde/creation scripts.");
        }
    }

    private void MySqlScriptOnStatementExecuted(object sender, MySqlScriptEventArgs e)
    {
        Logger.Info("Processed line: {0} position: {1}:\r\n{2}", e.Line, e.Position, e.StatementText);
    }

    private void UpdateConnectionString(AbstractConnectionCredentials credentials)
    {
        if (credentials.GetType() == typeof(MySqlConnectionCredentials))
        {
            var mySqlCredentials = (MySqlConnectionCredentials)credentials;

            Logger.Debug("Building connection string");

            // Unlike the builders in CreateDb and DeleteDb, this one sets Database and disables
            // pooling.
            var connectionStringBuilder = new MySqlConnectionStringBuilder
            {
                Server = mySqlCredentials.Server,
                Port = Convert.ToUInt32(mySqlCredentials.Port),
                Database = mySqlCredentials.DbName,
                UserID = mySqlCredentials.UserName,
                Password = mySqlCredentials.Password,
                DefaultCommandTimeout = 0,
                IgnoreCommandTransaction = true,
                AllowUserVariables = true,
                Pooling = false
            };
            if (_allowMySqlNoneSsl)
                connectionStringBuilder.SslMode = MySqlSslMode.None;

            ConnectionString = connectionStringBuilder.ToString();

            if (string.IsNullOrEmpty(ConnectionString))
                throw new Exception("Connection string is empty or null.");
        }
        else
        {
            throw new System.ArgumentException($"Unexpected type of credentials. Type is {credentials.GetType()}");
        }
    }

    public override Version QueryVersion()
    {
        Logger.Debug("Start querying the mysql db version");
        var mysql = new MySqlDataAccess();
        var versions = new List<Version>();

        using (var conn = (MySqlConnection)mysql.GetConnection(ConnectionString))
        {
            try
            {
                using (var cmd = new MySqlCommand(GetVersionQuerySql(), conn))
                {
                    var reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        Logger.Debug("Reading version from MySQL db....: {0}.{1}.{2}.{3}", reader["major"].ToString(), reader["minor"].ToString(), reader["build"].ToString(), reader["revision"].ToString());

                        // Each part goes through Convert.ToInt16, so a part above 32767 or a
                        // non-numeric value throws, and the catch below rethrows that as a
                        // non-MySQL error.
                        Version version = new Version(Convert.ToInt16(reader["major"].ToString()), Convert.ToInt16(reader["minor"].ToString()), Convert.ToInt16(reader["build"].ToString()), Convert.ToInt16(reader["revision"].ToString()));
                        versions.Add(version);
                    }
                    // The reader is closed before InsertVersion runs; the insert goes through its
                    // own separate connection.
                    reader.Close();

                    if (versions.Count == 0)
                    {
                        var ver1 = new Version(1, 0, 0, 0);
                        InsertVersion(ver1);
                        versions.Add(ver1);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (ex is MySqlExceptions myEx)
                {
                    // Error 1146 leaves versions empty, which makes the method return null further
                    // down.
                    const int TableDoesntExistErrCode = 1146;
                    // Only a missing table is logged here. Other MySqlExceptions are rethrown.
                    if ((int)myEx.ErrorCode == TableDoesntExistErrCode)
                    {
                        Logger.Debug("DB is empty - upgrade process will run latest creation script, and then run upgrade scripts");
                    }
                    else
                    {
                        Logger.Error("Error occurred while querying mysql db version. Upgrade will not proceed");

                        throw;
                    }
                }
                else
                {
                    Logger.Error("Error occurred while querying mysql db version. Upgrade will not proceed");

                    throw;
                }
            }
        }

        Version = versions.Max();

        if (Version != null)
            Logger.Debug("Finished querying the MySql db version. DB version is {0}", Version);

        return Version;
    }

    /// <summary>
    /// Writes _ldapServiceVersion through a connection that is disposed afterwards, and returns
    /// true only if at least one row changed.
    /// </summary>
    public override bool UpdateVersion()
    {
        var succeeded = false;

        // MySql DB
        using (var connection = (MySqlConnection)new MySqlDataAccess().GetConnection(ConnectionString))
        {
            succeeded = UpdateVersion(connection, _ldapServiceVersion);
        }

        return succeeded;
    }

    /// <summary>
    /// Returns false when the statement affects no rows, for example when there is no matching row
    /// to change.
    /// </summary>
    private bool UpdateVersion(MySqlConnection connection, Version version)
    {
        var linesAffected = 0;

        using (var cmd = new MySqlCommand(GetVersionUpdateSql(version), connection))
        {
            linesAffected = cmd.ExecuteNonQuery();
            Logger.Info("Update to version {0}, {1} lines were affected", version, linesAffected);
        }

        return linesAffected > 0;
    }

    /// <summary>
    /// Opens its own connection, which QueryVersion relies on so the insert does not share its
    /// connection.
    /// </summary>
    private bool InsertVersion(Version version)
    {
        var succeeded = false;

        // MySql DB
        using (var connection = (MySqlConnection)new MySqlDataAccess().GetConnection(ConnectionString))
        {
            succeeded = InsertVersion(connection, version);
        }

        return succeeded;
    }

    /// <summary>
    /// Returns true when the insert statement reports at least one affected row.
    /// </summary>
    private bool InsertVersion(MySqlConnection connection, Version version)
    {
        var linesAffected = 0;

        using (var cmd = new MySqlCommand(GetVersionInsertSql(version), connection))
        {
            linesAffected = cmd.ExecuteNonQuery();
            Logger.Info("Inserted version {0}, {1} lines were affected", version, linesAffected);
        }

        return linesAffected > 0;
    }
}
