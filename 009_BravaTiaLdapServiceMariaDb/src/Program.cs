/*
 * Runs the migration from the command line. It parses -fb, -maria or -mssql and an optional
 * -backup, copies the Firebird database file to the backup path, then transfers data to the chosen
 * target with MariaMigrationProcess or MsSqlMigrationProcess. Any exception is logged and
 * rethrown.
 */
#region

using System;
using System.IO;
using FirebirdSql.Data.FirebirdClient;
using NLog;
using BravaTia.Ldap.Service.MariaDb;

#endregion

namespace BravaTia.Ldap.Service.MariaDb
{
    class Program
    {
        private static ILogger Log = LogManager.GetLogger("Program");
        static void Main(string[] args)
        {
            // Same copy as MigrationProcess.MakeBackup: the Database path from the Firebird
            // connection string is copied over the backup file.
            void MakeBackup(string firebirdConnectionString, string backup)
            {
                var firebirdConnection = new FbConnectionStringBuilder(firebirdConnectionString);
                File.Copy(firebirdConnection.Database, backup, true);
            }

            try
            {
                var argHash = Arguments.Parse(args);

                var databaseType = "";

                // The indexer throws KeyNotFoundException when -fb is absent; the empty check only
                // catches -fb given with an empty value, such as when it is the last token.
                var firebirdConnectionString = argHash["fb"];
                if (string.IsNullOrEmpty(firebirdConnectionString))
                {
                    Log.Error("Firebird connection string can not be empty.");
                    throw new ArgumentException("fb can not be empty");
                }

                // databaseType ends as the first of maria or mssql met in dictionary order. If
                // neither is given, it holds some other key, no branch below runs, and nothing is
                // backed up or migrated.
                foreach (var key in argHash)
                {
                    databaseType = key.Key;
                    if (databaseType == "maria" || databaseType == "mssql")
                        break;
                }

                string backup;
                if (argHash.ContainsKey("backup"))
                    backup = argHash["backup"];
                else
                {
                    // Defaults to a file named "backup" in the current directory.
                    backup = Directory.GetCurrentDirectory();
                    backup = Path.Combine(backup, "backup");
                }
                if (databaseType == "mssql") 
                {
                    var mssqlConnectionString = argHash["mssql"];
                    if (string.IsNullOrEmpty(mssqlConnectionString))
                    {
                        Log.Error("MsSql connection string can not be empty.");
                        throw new ArgumentException("MsSql can not be empty");
                    }

                    var process = new MsSqlMigrationProcess();

                    // The backup is taken before any write to the target, and only after the
                    // target connection string has been checked.
                    MakeBackup(firebirdConnectionString, backup);
                    Log.Info("Back up is completed.");

                    if (process.TransferData(firebirdConnectionString, mssqlConnectionString))
                        Log.Info("Data Migration to MsSql Server is completed !!");

                }

                // At most one branch can run, since databaseType holds a single key.
                if (databaseType == "maria")
                {
                    var mariaConnectionString = argHash["maria"];
                    if (string.IsNullOrEmpty(mariaConnectionString))
                    {
                        Log.Error("MariaDB connection string can not be empty.");
                        throw new ArgumentException("maria can not be empty");
                    }

                    var process = new MariaMigrationProcess();

                    MakeBackup(firebirdConnectionString, backup);
                    Log.Info("Back up is completed.");

                    if (process.TransferData(firebirdConnectionString, mariaConnectionString))
                        Log.Info("Data Migration to MariaDB is completed !!");

                }

                
            }
            catch (Exception exc)
            {
                // Rethrowing lets the failure end the program after it has been logged.
                Log.Error(exc, "Failed to complete the migration. Please check log.");
                throw;
            }

                

        }
    }
}
