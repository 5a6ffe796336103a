/*
 * Takes a Firebird database through the upgrade workflow: it builds a UTF8, non-pooled connection
 * string from Firebird credentials, reads and seeds the stored schema version, creates or drops
 * the database file, and runs upgrade scripts. ExecuteScripts walks UpgradeScripts from a start
 * index, reads each script through Tools.ReadFromScript and passes it to ExecuteDdL. ExecuteDdL
 * strips comment lines, splits the text with FbScript and commits each statement separately.
 * Version gating uses the 'f' VersionComparer and the service version given to the constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Isql;
using NLog;
using BravaTia.Ldap.Models;
// ReSharper disable PossibleNullReferenceException
using System.Runtime.Versioning;

namespace BravaTia.Ldap.DbTools.DbServersImplementation
{
    internal class FirebirdServerDb : DbServerBase
    {
        /// <summary>
        /// Matches a whole line that starts with two dashes and has at least one more character,
        /// together with its line break; Multiline makes ^ anchor at every line start.
        /// </summary>
        private static readonly Regex CommentFinder = new Regex("^--.+\\n", RegexOptions.Compiled | RegexOptions.Multiline);

        /// <summary>
        /// Drawn above and below each statement's text in the debug entry written by LogCommand.
        /// </summary>
        private static string ScriptCmdLine = "-----------------------------------------------------------";

        private static readonly Logger Logger = Tools.GetDefaultLogger();

        /// <summary>
        /// Scripts whose target version is above this are not run, and UpdateVersion() writes this
        /// version to the version table.
        /// </summary>
        private readonly Version _ldapServiceVersion;

        /// <summary>
        /// The 'f' is where VersionComparer cuts a name part after its version, so a part like
        /// 5.1.0.fdb.sql yields 5.1.0.
        /// </summary>
        protected override VersionComparer VerComparer { get; } = new VersionComparer('f');

        /// <summary>
        /// An explicit connection string wins, and connectionStr is read only when connectionString
        /// is null or empty. Otherwise the credentials must be exactly
        /// FirebirdConnectionCredentials, because GetType() equality rejects subclasses; anything
        /// else throws.
        /// </summary>
        public FirebirdServerDb(AbstractConnectionCredentials connectionStr, Version ldapServiceVersion, string scriptFolder, string connectionString = null)
        {
            _ldapServiceVersion = ldapServiceVersion;
            LdapServiceVersion = ldapServiceVersion;
            ScriptFolder = scriptFolder;
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                return;
            }

            if (connectionStr.GetType() == typeof(FirebirdConnectionCredentials))
            {
                UpdateConnectionString(connectionStr);
            }
            else
            {
                throw new Exception("Trying to create a new Firebird server database." +
                                    "Failed creating new object - no Firebird server connection string found.");
            }
        }

        protected override string DbType => "Firebird";

        public string ConnectionString { get; set; }

        /// <summary>
        /// A true ServerType selects the embedded server and false the default one. Pooling is
        /// always off, whatever the credentials' Pooling says, and the charset is fixed to UTF8.
        /// </summary>
        public void UpdateConnectionString(AbstractConnectionCredentials credentials)
        {
            if (credentials.GetType() == typeof(FirebirdConnectionCredentials))
            {
                FirebirdConnectionCredentials fbCredentials = (FirebirdConnectionCredentials)credentials;
                FbConnectionStringBuilder conn = new FbConnectionStringBuilder
                {
                    Database = fbCredentials.FbPath,
                    UserID = fbCredentials.UserName,
                    Password = fbCredentials.Password,
                    ServerType = fbCredentials.ServerType ? FbServerType.Embedded : FbServerType.Default,
                    Pooling = false,
                    Charset = "UTF8"
                };

                ConnectionString = conn.ToString();
                if (ConnectionString.IsNullOrEmpty())
                {
                    throw new Exception("Connection string is empty or null.");
                }
            }
            else
            {
                throw new Exception("Connection string is empty or null.");
            }
        }

        /// <summary>
        /// Relies on UpgradeScripts being sorted by ascending target version, because the first
        /// script above the service version ends the loop. For example, with service version 5.1.0
        /// and targets 5.0.0, 5.1.0 and 5.2.0, the first two run and the loop stops at the third. A
        /// script that returns false breaks the loop and then raises an exception.
        /// </summary>
        public override async Task ExecuteScripts(int startIndex)
        {
            bool retVal = true;
            Logger.Debug("Starting running upgrade scripts for firebird db.");
            try
            {
                int i = startIndex;
                while (i < UpgradeScripts.Count)
                {
                    string resourceName = UpgradeScripts[i];

                    if (VerComparer.GetTargetVersion(resourceName) <= _ldapServiceVersion)
                    {
                        Logger.Info("Start running script name {0}", resourceName);
                        using (StreamReader reader = Tools.ReadFromScript("Firebird", resourceName, ScriptFolder))
                        {
                            retVal = await ExecuteDdL(reader);
                            if (!retVal)
                            {
                                Logger.Fatal("Failed running script {0}. Stopping the upgrade", resourceName);
                                break;
                            }

                            Logger.Info("finished running script name {0}", resourceName);
                        }
                        // The index advances only after a script has succeeded.
                        i++;
                        continue;
                    }
                    Logger.Debug("Not running script name: {0} because it is irrelevant to Ldap Service release {1}", resourceName,
                        _ldapServiceVersion);
                    break;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Executing fb script failed.");
                throw e;
            }

            // A stop caused by the version gate leaves retVal true, so only a failed script raises
            // this.
            if (!retVal)
            {
                throw new Exception("Failed running upgrade script, upgrade stopped.");
            }
            Logger.Info("Running all firebird upgrade scripts for firebird completed.");
        }

        public override Version QueryVersion()
        {
            object ver = null;
            FirebirdDataAccess dataAccess = new FirebirdDataAccess();
            FbConnection connection = null;
            using (connection = (FbConnection)dataAccess.GetConnection(ConnectionString))
            {
                try
                {
                    FirebirdSql.Data.FirebirdClient.FbCommand command = new FirebirdSql.Data.FirebirdClient.FbCommand();
                    command.Connection = connection;
                    command.CommandText = "SELECT VERSION_NAME FROM " + LdapDbTableVersion;
                    // A connection that failed to open is not Open, so no query runs and ver stays
                    // null. A null connection makes this read throw NullReferenceException, which
                    // the general catch rethrows.
                    if (command.Connection.State == ConnectionState.Open)
                    {
                        object scalar = command.ExecuteScalar();
                        if (scalar != null)
                        {
                            ver = Convert.ToString(scalar);
                        }
                        else
                        {
                            ver = "1.0.0.0";
                            Version systemVersion = new Version((string)ver);
                            InsertVersion(systemVersion);
                        }
                    }
                }
                catch (FbException e)
                {
                    if (e.GetEnglishMessage().Contains("Table unknown"))
                    {
                        Logger.Debug("DB is empty - upgrade process will run latest creation script, and then run upgrade scripts");
                    }
                    else
                    {
                        Logger.Error(e, "Querying fierbird db for version failed. Stopping upgrade process");
                        throw;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Querying fierbird db for version failed. Stopping upgrade process");
                    throw;
                }
            }

            if (ver != null)
            {
                // A stored value of "default" is read as 1.0.0.0.
                if ((string)ver == "default")
                {
                    ver = "1.0.0.0";
                }
                Version = new Version((string)ver);
            }

            if (this.Version != null)
            {
                Logger.Info("Firebird db version is: {0}", this.Version);
            }

            return Version;
        }

        /// <summary>
        /// Creates the database file unless it exists. Customer databases, the only ones whose
        /// entity relations are cleared on creation, are MySQL ones, so the flag is not used here.
        /// </summary>
        public override void CreateDb(bool clearEntitiesRelations = false)
        {
            try
            {
                // With overwrite: false an existing file makes Firebird throw instead of replacing
                // it. Every FbException is swallowed, so any other creation failure only shows up
                // later, when the database is used.
                FbConnection.CreateDatabase(ConnectionString, overwrite: false);
            }
            catch (FbException e)
            {
                Logger.Debug(e, "Firebird database was not created; it may exist already");
            }
        }

        public override void DeleteDb()
        {
            // Failures propagate to the caller.
            FbConnection.DropDatabase(ConnectionString);
        }

        public override bool UpdateVersion()
        {
            return UpdateVersion(_ldapServiceVersion);
        }

        /// <summary>
        /// Returns true only when at least one row changed, so a version table without a row yields
        /// false instead of an exception.
        /// </summary>
        private bool UpdateVersion(Version version)
        {
            int retVal = 0;
            FirebirdDataAccess dataAccess = new FirebirdDataAccess();
            using (FbConnection connection = (FbConnection)dataAccess.GetConnection(ConnectionString))
            {
                retVal = new FbCommand(GetVersionUpdateSql(version), connection).ExecuteNonQuery();
                Logger.Info("Update to version {0}, {1} lines affected", version, retVal);
            }
            return retVal > 0;
        }

        /// <summary>
        /// Called only from QueryVersion, to seed the row when the table is empty.
        /// </summary>
        private bool InsertVersion(Version version)
        {
            int retVal = 0;
            FirebirdDataAccess dataAccess = new FirebirdDataAccess();
            using (FbConnection connection = (FbConnection)dataAccess.GetConnection(ConnectionString))
            {
                retVal = (new FbCommand(GetVersionInsertSql(version), connection)).ExecuteNonQuery();
                Logger.Info("Inserted version {0}, {1} lines affected", version, retVal);
            }
            return retVal > 0;
        }

        /// <summary>
        /// Executes a DDL SQL Script represented as a TextReader over a read-only text file.
        /// Note that SET statements are executed, but silently ignored by FirebirdClient upon execute.
        /// </summary>
        /// <param name="sqltr"></param>
        /// <returns></returns>
        private async Task<bool> ExecuteDdL(TextReader sqltr)
        {
            if (sqltr == null)
            {
                throw new ArgumentNullException("sqltr");
            }

            bool retVal = false;

            try
            {
                //https://github.com/FirebirdSQL/NETProvider/issues/526
                // Exception: Error HRESULT - line 26 in script '-- version 5.0.0'. Invalid token.Dynamic SQL Error.SQL error code = -104.Data type unknown.At line 26, column 43.
                // -- conversion error from string "2002-01-01 00:00:00"
                string fileContent = sqltr.ReadToEnd();
                // Comment lines are removed with CommentFinder before FbScript splits the text
                // into statements.
                FbScript scriptContent = new FbScript(CommentFinder.Replace(fileContent, string.Empty));
                scriptContent.Parse();

                // Each statement runs on a new connection in its own transaction, which is
                // committed before the next statement starts, so statements before a failing one
                // stay committed.
                foreach (FbStatement statement in scriptContent.Results)
                {
                    // remove `SET AutoDDL ON` statement as a workaround - https://github.com/FirebirdSQL/NETProvider/issues/527
                    if (statement.Text.Contains("SET AUTODDL ON")
                        || statement.StatementType == SqlStatementType.CommentOn)
                    {
                        // SET AUTODDL ON and COMMENT ON statements are skipped rather than
                        // executed.
                        continue;
                    }

                    FirebirdSql.Data.FirebirdClient.FbCommand command = new FbCommand(statement.Text);
                    command.CommandType = CommandType.Text;
                    using (command.Connection = new FbConnection(ConnectionString))
                    {
                        command.Connection.Open();
                        using (FbTransaction transaction = command.Connection.BeginTransaction())
                        {
                            command.CommandType = CommandType.Text;
                            command.CommandTimeout = CommandTimeout;
                            command.Transaction = transaction;
                            
                            LogCommand(command, statement.StatementType);
                            
                            await command.ExecuteNonQueryAsync();
                            transaction.Commit();
                        }
                    }
                }
                // Reached only when every statement ran; any caught exception leaves retVal false,
                // which stops ExecuteScripts.
                retVal = true;
            }
            catch (FbException e)
            {
                Logger.Error("Firebird Error occurred during sql execution. Closing DB connection.", e);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error occurred during sql execution. Closing DB connection.");
            }

            return retVal;
        }
        

        /// <summary>
        /// Writes "Executing &lt;statement type&gt; command:" followed by the separator line, the
        /// command text and the separator line again, each on its own line.
        /// </summary>
        private static void LogCommand(FbCommand command, SqlStatementType statementType)
        {
            // Note that CommandText may contain newlines, so this could be inline literals.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            Logger.Debug(
                "Executing {3} command:{0}{1}{0}{2}{0}{1}", 
                Environment.NewLine,
                ScriptCmdLine, 
                command.CommandText,
                statementType
                );
        }
    }
}
