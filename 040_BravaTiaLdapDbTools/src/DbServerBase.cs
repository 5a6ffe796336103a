/*
 * Base for database servers that build or upgrade a database from SQL script files.
 * BuildUpgradeScriptsList must run first. It lists creation or upgrade scripts depending on
 * whether Version is null, keeps those not newer than LdapServiceVersion, and sorts them with
 * VerComparer. ExecuteDecider then returns the index where a derived class's ExecuteScripts should
 * start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.Ldap.DbTools.Interface;
using NLog;

namespace BravaTia.Ldap.DbTools
{
    internal abstract class DbServerBase : IDbServer
    {
        private static readonly Logger Logger = Tools.GetDefaultLogger();
        protected const int CommandTimeout = 10800;

        /// <summary>
        /// Must be exactly "Firebird", "MySql" or "SqlServer" to get a dialect-specific timestamp;
        /// it also names the scripts subfolder.
        /// </summary>
        protected abstract string DbType { get; }
        protected abstract VersionComparer VerComparer { get; }

        /// <summary>
        /// Null is treated as an empty database: creation scripts are listed instead of upgrade
        /// scripts.
        /// </summary>
        protected Version Version { get; set; }
        protected List<string> UpgradeScripts { get; set; }
        protected virtual string LdapDbTableVersion => "t_version";

        protected DbServerBase()
        {
        }

        public abstract Task ExecuteScripts(int startIndex);
        public abstract void CreateDb(bool clearEntitiesRelations = false);
        public abstract void DeleteDb();

        public abstract Version QueryVersion();
        public abstract bool UpdateVersion();


        protected virtual string GetVersionUpdateSql(Version version)
        {
            return $"UPDATE {LdapDbTableVersion} SET major = '{version.Major}', minor = '{version.Minor}', build = '{version.Build}', revision = '{version.Revision}', version_name = '{version}', last_updated = {GetDateConvertString()};";
        }

        protected virtual string GetVersionInsertSql(Version version)
        {
            return $"INSERT INTO {LdapDbTableVersion} (major, minor, build, revision, version_name, last_updated) VALUES (" +
                $"  {version.Major}, {version.Minor}, {version.Build}, {version.Revision}, '{version}', {GetDateConvertString()} );";
        }

        /// <summary>
        /// Formats the current UTC time without zero padding: day.month.year for Firebird and
        /// MySql, year-month-day with style 121 for SQL Server.
        /// </summary>
        private string GetDateConvertString()
        {
            string convertString;
            var now = DateTime.UtcNow;
            switch (DbType)
            {
                case "Firebird":
                    convertString = $"cast('{now.Day}.{now.Month}.{now.Year} " +
                                    $"{now.Hour}:{now.Minute}:" +
                                    $"{now.Second}' as timestamp)";
                    break;
                case "MySql":
                    convertString = $"STR_TO_DATE('{now.Day}.{now.Month}.{now.Year} " +
                                    $"{now.Hour}:{now.Minute}:" +
                                    $"{now.Second}','%d.%m.%Y %H:%i:%s')";
                    break;

                case "SqlServer":
                    convertString = $"convert(datetime, '{now.Year}-{now.Month}-{now.Day} " +
                                    $"{now.Hour}:{now.Minute}:" +
                                    $"{now.Second}', 121)";
                    break;
                default:
                    convertString = DateTime.UtcNow.ToString("");
                    break;
            }

            return convertString;
        }

        protected virtual string GetVersionQuerySql()
        {
            return $"SELECT * FROM {LdapDbTableVersion}";
        }

        public Version LdapServiceVersion { get; set; }
        public string ScriptFolder { get; set; }

        /// <summary>
        /// Only file names without extension are kept, matching what Tools.ReadScript expects. An
        /// empty list is logged but not thrown, and ExecuteDecider then returns -1.
        /// </summary>
        public void BuildUpgradeScriptsList()
        {
            Logger.Debug($"Building {(Version == null ? "creation" : "upgrade")} scripts list for {DbType} database");
            var scriptsFolder = Tools.BuildScriptsFolder(DbType, ScriptFolder);

            if (Version == null)
            {
                // Creation scripts are files not ending in upgrade.sql, compared
                // case-insensitively, whose target version is at most LdapServiceVersion.
                var files = scriptsFolder.Cast<string>()
                    .Where(s => !s.ToLower().EndsWith(@"upgrade.sql") &&
                                LdapServiceVersion >= VerComparer.GetTargetVersion(Path.GetFileNameWithoutExtension(Path.GetFileName(s))))
                    .Select(s => Path.GetFileNameWithoutExtension(Path.GetFileName(s)));

                UpgradeScripts = files.ToList();
            }
            else
            {
                var files = scriptsFolder.Cast<string>()
                    .Where(s => s.ToLower().EndsWith(@"upgrade.sql") &&
                                LdapServiceVersion >= VerComparer.GetTargetVersion(Path.GetFileNameWithoutExtension(Path.GetFileName(s))))
                    .Select(s => Path.GetFileNameWithoutExtension(Path.GetFileName(s)));

                UpgradeScripts = files.ToList();
            }

            if (UpgradeScripts.Any())
            {
                Logger.Debug($"Found {UpgradeScripts.Count} scripts.");
                // Sorting puts the list in version order, which ExecuteDecider relies on.
                UpgradeScripts.Sort(VerComparer);
            }
            else
            {
                Logger.Error("No scripts found, stopping Upgrade process.");
            }
        }

        /// <summary>
        /// Returns the start index in UpgradeScripts, or -1 when nothing qualifies. Example:
        /// Version 1.2, LdapServiceVersion 1.4 and scripts targeting 1.1, 1.3 and 1.4 give index 1.
        /// </summary>
        public int ExecuteDecider()
        {
            var scriptToRun = string.Empty;

            //database empty - put create script
            if (Version == null)
            {
                scriptToRun = VerComparer.GetCorrectCreationScript(UpgradeScripts, LdapServiceVersion);
                Logger.Info($"DB is empty, latest creation script to run: {scriptToRun}");
            }
            else
            {
                foreach (var s in UpgradeScripts)
                {
                    var scriptVersion = VerComparer.GetTargetVersion(s);

                    // In the sorted list, the first script newer than the database and not newer
                    // than the service is where execution starts.
                    if ((Version < scriptVersion) && (scriptVersion <= LdapServiceVersion))
                    {
                        scriptToRun = s;
                        Logger.Info($"Script {s} will be ran first.");
                        break; //we need only first one
                    }
                }
            }

            // If no script was chosen, scriptToRun stays empty, so no entry matches and the index
            // is -1.
            var index = UpgradeScripts.FindIndex(x => x == scriptToRun);

            if (index == -1)
            {
                Logger.Info("No upgrade is needed");
            }

            return index;
        }

    }
}
