/*
 * Static helpers shared by the database tools. They build an NLog logger set up for cloud or local
 * mode, locate and read SQL scripts in a per-database-type folder beside the running assembly, and
 * map a localized exception message back to its invariant-culture text.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using BravaTia.Ldap.Common;
using FirebirdSql.Data.FirebirdClient;
using MySqlConnector;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace BravaTia.Ldap.DbTools
{
    public static class Tools
    {
        public static Logger GetDefaultLogger()
        {
            // A missing or non-bool cache entry counts as non-cloud mode; NLog is configured again
            // on every call.
            var isCloud = CacheHelper.GetObjectFromCache(CacheHelper.DssCloudModeKey) as bool? ?? false;
            var logConfiguredLogger = LogHelper.ConfigureNLog(isCloud);

            return logConfiguredLogger.GetCurrentClassLogger();
        }

        /// <summary>
        /// Returns the top-level file paths in the folder, not the folder itself;
        /// Directory.GetFiles throws if the folder is missing.
        /// </summary>
        public static string[] BuildScriptsFolder(string dbType, string scriptFolder)
        {
            return Directory.GetFiles(GetLocalScriptsFolderPath(dbType,scriptFolder));
        }


        /// <summary>
        /// Example on Linux: scriptFolder "Scripts" and dbType "MySql" give
        /// AssemblyDirectory/Scripts/MySql; Windows uses a backslash.
        /// </summary>
        private static string GetLocalScriptsFolderPath(string dbType, string scriptFolder)
        {
            string scriptsFolder;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                scriptsFolder = Path.Combine(AssemblyDirectory, string.Format(scriptFolder + @"\" + "{0}", dbType));
            }
            else
            {
                scriptsFolder = Path.Combine(AssemblyDirectory, string.Format(scriptFolder + @"/" + "{0}", dbType));
            }

            return scriptsFolder;
        }

        private static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, so its path is unescaped, turning %20 back into spaces,
                // before the directory is taken.
                UriBuilder uri = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Finds the resource key whose current-UI-culture text equals the message and returns that
        /// key's invariant text. With no match, or any error during lookup, the original message is
        /// returned.
        /// </summary>
        public static string GetEnglishMessage(this Exception ex)
        {
            try
            {
                var invariantCulture = CultureInfo.InvariantCulture;
                var assembly = ex.GetType().Assembly;

                var manager = new ResourceManager(assembly.GetName().Name, assembly);

                // Get resource set when culture is current culture (not invariant culture).
                var selectCurrent = manager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);

                // Get resource set when culture is invariant culture
                var selectInvariant = manager.GetResourceSet(invariantCulture, true, true);

                // Loop through entries in current culture and find the matching message.
                foreach (DictionaryEntry current in selectCurrent)
                {
                    if (current.Value.ToString() == ex.Message.ToString())
                    {
                        return selectInvariant.GetString(current.Key.ToString(), false);
                    }
                }
            }
            catch
            {
                return ex.Message;
            }

            return ex.Message;
        }

        public static StreamReader ReadFromScript(string dbType, string scriptName, string scriptFolder)
        {
            // Names from BuildUpgradeScriptsList carry no extension, so .sql is appended here.
            scriptName += ".sql";

            var filePath = Path.Combine(GetLocalScriptsFolderPath(dbType, scriptFolder), scriptName);
            // The caller owns the returned reader and must dispose it.
            return new StreamReader(filePath);
        }

        public static string ReadScript(string dbType, string scriptName, string scriptFolder)
        {
            scriptName += ".sql";

            var filePath = Path.Combine(GetLocalScriptsFolderPath(dbType, scriptFolder), scriptName);
            return System.IO.File.ReadAllText(filePath);
        }
    }
}
