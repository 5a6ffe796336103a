/*
 * Upgrades a SQL Server database by reading its stored schema version, running ordered upgrade
 * scripts through SMO, and writing the service version back. The constructor fixes the connection
 * string, and every public operation opens its own connection with it through SqlServerDataAccess.
 * QueryVersion checks that the version table exists, reads every version row, and stores the
 * highest one in Version. If the table exists but has no rows, it first inserts 1.0.0.0.
 * ExecuteScripts runs scripts from a given index, each in its own transaction, and UpdateVersion
 * then stamps the service version into the version table.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using NLog;
using BravaTia.Ldap.DbTools.Interface;
using BravaTia.Ldap.Models;
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static BravaTia.Ldap.DbTools.Tools;

namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    class SqlServerDb : DbServerBase
    {
        /// <summary>
        /// Used by ExecuteScripts to obtain each script's target version, which is compared with
        /// the service version.
        /// </summary>
        protected override VersionComparer VerComparer { get; } = new('s');
        /// <summary>
        /// This copy of the service version is the one the upgrade loop and UpdateVersion compare
        /// against and write.
        /// </summary>
        private readonly Version _ldapServiceVersion;
        private static readonly Logger Logger = GetDefaultLogger();
        /// <summary>
        /// The service version is stored both in the private field and in the base property. A
        /// non-empty connectionString overrides anything built from the credentials object.
        /// </summary>
        public SqlServerDb(AbstractConnectionCredentials connectionStr, Version ldapServiceVersion, string scriptFolder, string connectionString = null)
        {
            _ldapServiceVersion = ldapServiceVersion;
            LdapServiceVersion = ldapServiceVersion;
            ScriptFolder = scriptFolder;
            UpdateConnectionString(connectionStr, connectionString);
        }
        /// <summary>
        /// Set once by the constructor; ExecuteScripts, QueryVersion, InsertVersion and
        /// UpdateVersion each open a fresh connection from it.
        /// </summary>
        public string ConnectionString
        {
            get;
            set;
        }
        protected override string DbType
        {
            get { return "SqlServer"; }
        }
        /// <summary>
        /// Execute upgrade scripts starting from given index
        /// </summary>
        /// <param name="startIndex">First script to execute</param>
        /// <returns></returns>
        public async override Task ExecuteScripts(int startIndex)
        {
            Logger.Debug($"Starting running upgrade scripts for sql server db.");
            // The connection is cast to SqlConnection because SMO's ServerConnection needs one.
            var dataAccess = new SqlServerDataAccess();
            using (var connection = (SqlConnection)dataAccess.GetConnection(this.ConnectionString))
            {
                Server server = null;
                try
                {
                    server = new Server(new ServerConnection(connection));
                    // Routes server info messages, such as PRINT output from the scripts, to the
                    // debug log for the whole run.
                    server.ConnectionContext.InfoMessage += ConnectionContext_InfoMessage;
                    //load all scripts from folder and run them until version change is not equal to ldap service version
                    for (int i = startIndex; i < UpgradeScripts.Count; i++)
                    {
                        string upgradeScript = UpgradeScripts[i];
                        var targetVersion = VerComparer.GetTargetVersion(upgradeScript);
                        // For example, with scripts targeting 1.1, 1.2 and 2.0 and service version
                        // 1.2, the first two run and the loop stops at 2.0.
                        if (targetVersion <= _ldapServiceVersion)
                        {
                            // Each script commits on its own, so a failure rolls back only the
                            // script that was running; earlier scripts stay committed.
                            server.ConnectionContext.BeginTransaction();
                            this.RunSqlScript(server, upgradeScript);
                            server.ConnectionContext.CommitTransaction();
                        }
                        else
                        {
                            Logger.Debug($"Not running script name: {upgradeScript} because it is irrelevant to Ldap Service release {_ldapServiceVersion}");
                            // The loop ends at the first script above the service version, so no
                            // later script is examined, even one with a lower target.
                            break;
                        }
                    }
                    if (connection != null && connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Error occurred during script execution.Rolling back all changes. Stopping Upgrade process");
                    // The server is null if building it failed, so the rollback is skipped in that
                    // case; the exception is then rethrown to stop the upgrade.
                    server?.ConnectionContext.RollBackTransaction();
                    Logger.Debug($"Sql server Transaction rolled back");
                    if (connection != null && connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    throw e;
                }
            }
        }
        public override void CreateDb(bool clearEntitiesRelations = false)
        {
            throw new NotImplementedException();
        }

        public override void DeleteDb()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the whole script file into memory and sends it to the server as a single call on
        /// the SMO connection context. That call uses the transaction opened by ExecuteScripts. The
        /// logged count is the affected-row total that SMO returns.
        /// </summary>
        private void RunSqlScript(Server server, string resourceName)
        {
            Logger.Info($"Start running script name {resourceName}");
            string script;
            using (StreamReader streamReader = ReadFromScript("SqlServer", resourceName, this.ScriptFolder))
            {
                script = streamReader.ReadToEnd();
            }
            // The timeout is applied before each script so that long-running upgrade statements
            // use CommandTimeout rather than the default.
            server.ConnectionContext.StatementTimeout = CommandTimeout; ;
            int result = server.ConnectionContext.ExecuteNonQuery(script);
            Logger.Info($"Finished running script {resourceName}. {result} lines were affected");
        }

        /// <summary>
        /// Resolution order: a non-empty explicit string is used as given. Otherwise the string is
        /// built from credentials of exactly one of the two known types. Any other type throws
        /// ArgumentException. If credentials is null and no string is given, the GetType call
        /// throws.
        /// </summary>
        private void UpdateConnectionString(AbstractConnectionCredentials credentials, string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                return;
            }

            SqlConnectionStringBuilder builder;
            // The check uses exact type equality, so a subclass of either credentials type falls
            // through to the ArgumentException.
            if (credentials.GetType() == typeof(SqlServerWinConnectionCredentials))
            {
                SqlServerWinConnectionCredentials credentialsAsWin = (SqlServerWinConnectionCredentials)credentials;
                builder = new SqlConnectionStringBuilder
                {
                    DataSource = credentialsAsWin.Server,
                    InitialCatalog = credentialsAsWin.DbName,
                    IntegratedSecurity = true,
                    Encrypt = credentialsAsWin.EncryptConnection,
                    TrustServerCertificate = credentialsAsWin.TrustServerCertificate
                };
            }
            else if (credentials.GetType() == typeof(SqlServerConnectionCredentials))
            {
                SqlServerConnectionCredentials credentialsAsSql = (SqlServerConnectionCredentials)credentials;

                Logger.Debug("Building connection string");
                builder = new SqlConnectionStringBuilder
                {
                    DataSource = credentialsAsSql.Server,
                    UserID = credentialsAsSql.UserName,
                    Password = credentialsAsSql.Password,
                    IntegratedSecurity = false,
                    InitialCatalog = credentialsAsSql.DbName,
                    Encrypt = credentialsAsSql.EncryptConnection,
                    TrustServerCertificate = credentialsAsSql.TrustServerCertificate
                };
            }
            else
            {
                throw new ArgumentException("Connection string is empty or null.", nameof(credentials));
            }

            if(!builder.ConnectionString.IsNullOrEmpty())
            {
                ConnectionString = builder.ConnectionString;
                return;
            }

            throw new ArgumentException("Connection string is empty or null.", nameof(credentials));

        }

        /// <summary>
        /// Sets and returns the highest version found in the table. When the version table is
        /// missing, the list stays empty. Max on an empty list of reference types returns null, so
        /// Version becomes null, which signals an empty database.
        /// </summary>
        public override Version QueryVersion()
        {

            Logger.Debug("Start querying sql server db version");
            List<Version> versions = new List<Version>();
            IDataAccess dataAccess = new SqlServerDataAccess();
            using (SqlConnection connection = (SqlConnection)dataAccess.GetConnection(this.ConnectionString))
            {
                try
                {
                    Server server;
                    // OBJECT_ID with type U yields non-null only for a user table with that name,
                    // so the query always returns one row holding 0 or 1.
                    using (var command = new SqlCommand(@"IF OBJECT_ID(N'" + LdapDbTableVersion + @"', N'U') IS NOT NULL
                                        SELECT 1 AS TableExists ELSE SELECT 0 AS TableExists;", connection))
                    {
                        // Execute query
                        var reader = command.ExecuteReader();
                        reader.Read();

                        var tableExists = reader.GetFieldValue<Int32>("TableExists");
                        reader.Close();
                        // A missing table is not an error here; the caller is left to create the
                        // database from the creation script.
                        if (tableExists == 0)
                        {
                            Logger.Debug(
                                "DB is empty - upgrade process will run latest creation script, and then run upgrade scripts");
                        }
                        else
                        {
                            server = new Server(new ServerConnection(connection));
                            var result = server.ConnectionContext.ExecuteReader(this.GetVersionQuerySql());

                            while (result.Read())
                            {
                                // Each column is read as a string and converted to a short. For
                                // example, row values 2, 3, 0 and 1 produce version 2.3.0.1.
                                Version version = new Version(Convert.ToInt16(result["major"].ToString()),
                                    Convert.ToInt16(result["minor"].ToString()), Convert.ToInt16(result["build"].ToString()),
                                    Convert.ToInt16(result["revision"].ToString()));
                                Logger.Debug($"Reading version from SQL Server db....: {version}");
                                versions.Add(version);
                            }

                            result.Close();
                            if (versions.Count == 0)
                            {
                                //defaulting version to 1.0.0.0 when failing reading version
                                Version version = new Version(1, 0, 0, 0);
                                InsertVersion(version);
                                versions.Add(version);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Failed reading version from sql server db. Stop db upgrade process");
                    throw;
                }
            }
            Version = versions.Max();
            Logger.Debug($"Finished querying db version. Version found: {Version}");


            return Version;
        }

        /// <summary>
        /// Returns true when the update touches at least one row. If the table has no rows to
        /// update, the result is false rather than an exception.
        /// </summary>
        private bool UpdateVersion(Server server, Version version)
        {
            int result = server.ConnectionContext.ExecuteNonQuery(this.GetVersionUpdateSql(version));
            Logger.Info($"Updated to version {version}. {result} lines were affected");
            return result > 0;
        }

        /// <summary>
        /// Success means the insert statement reported at least one affected row.
        /// </summary>
        private bool InsertVersion(Server server, Version version)
        {
            int result = server.ConnectionContext.ExecuteNonQuery(this.GetVersionInsertSql(version));
            Logger.Info($"Inserted version {version}. {result} lines were affected");
            return result > 0;
        }
        /// <summary>
        /// Opens its own connection, so the insert is committed independently of any QueryVersion
        /// reader that is still open.
        /// </summary>
        private bool InsertVersion(Version version)
        {
            IDataAccess dataAccess = new SqlServerDataAccess();
            using (var connection = (SqlConnection)dataAccess.GetConnection(this.ConnectionString))
            {
                bool success = false;
                try
                {
                    var server = new Server(new ServerConnection(connection));
                    success = this.InsertVersion(server, version);
                }
                catch (Exception e)
                {
                    // When the inner exception's text names the version table as an invalid
                    // object, the table is missing; that case gets a distinct fatal log before the
                    // rethrow.
                    if (e.InnerException != null &&
                        e.InnerException.ToString().ToLower().Contains("invalid object name '" + LdapDbTableVersion + "'"))
                    {
                        Logger.Fatal("DB is empty.Something went wrong during the update version process");
                        throw e;
                    }
                    Logger.Fatal("Failed updating version in sql server db. Please contact Bravatia support");
                    throw;
                }
                Logger.Debug($"Upgrading db version to {_ldapServiceVersion.ToString()}, success={success}");
                return success;
            }
        }
        /// <summary>
        /// Writes the service version, not the version read by QueryVersion. Any failure is logged
        /// as fatal and rethrown, so false is returned only when zero rows were updated.
        /// </summary>
        public override bool UpdateVersion()
        {
            IDataAccess dataAccess = new SqlServerDataAccess();
            using (var connection = (SqlConnection)dataAccess.GetConnection(this.ConnectionString))
            {
                bool success = false;
                try
                {
                    var server = new Server(new ServerConnection(connection));
                    success = this.UpdateVersion(server, _ldapServiceVersion);
                }
                catch (Exception e)
                {
                    if (e.InnerException != null &&
                        e.InnerException.ToString().ToLower().Contains("invalid object name '" + LdapDbTableVersion + "'"))
                    {
                        Logger.Fatal("DB is empty.Something went wrong during the update version process");
                        throw e;
                    }
                    Logger.Fatal("Failed updating version in sql server db. Please contact Bravatia support");
                    throw;
                }
                Logger.Debug($"Upgrading db version to {_ldapServiceVersion.ToString()}, success={success}");
                return success;
            }
        }


        /// <summary>
        /// Subscribed only inside ExecuteScripts, so it logs messages only while upgrade scripts
        /// run.
        /// </summary>
        private void ConnectionContext_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            Logger.Debug("Script Message: " + e.Message);
        }
    }

    /// <summary>
    /// Credentials for Windows integrated authentication. The server name comes from the base type,
    /// and no user name or password is used.
    /// </summary>
    class SqlServerWinConnectionCredentials : AbstractConnectionCredentials
    {
        public string DbName
        {
            get;
            set;
        }
        public bool EncryptConnection
        {
            get;
            set;
        }
        public bool TrustServerCertificate
        {
            get;
            set;
        }
    }
}
