/*
 * Reads versions out of script file names in order to sort scripts and to pick a creation script.
 * Compare and GetCorrectCreationScript both rest on GetTargetVersion.
 */
using NLog;
using System;
using System.Collections.Generic;

namespace BravaTia.Ldap.DbTools
{
    public class VersionComparer : IComparer<string>
    {
        private static readonly Logger Logger = Tools.GetDefaultLogger();

        private readonly char _dbPrefix;

        public VersionComparer(char prefix)
        {
            _dbPrefix = prefix;
        }

        /// <summary>
        /// Names are split on underscores. An upgrade script's fourth part holds its target, with
        /// the third part used when the fourth still says "upgrade". Other scripts use the third
        /// part. With prefix f, a_b_5.1.0.fdb.sql gives 5.1.0, and the revision is zeroed. Too few
        /// parts throw.
        /// </summary>
        public Version GetTargetVersion(string scriptName)
        {
            string targetVersion;
            // this is a upgrade script, indicating both sql and target versions
            if (scriptName.ToLower().Contains("upgrade"))
            {
                targetVersion = scriptName.Split('_')[3].ToLower().Split(_dbPrefix)[0].TrimEnd('.');
                // no target,  upgrade to infinity and beyond
                if (targetVersion.ToLower().Contains("upgrade"))
                {
                    targetVersion = scriptName.Split('_')[2].ToLower().Split(_dbPrefix)[0].TrimEnd('.');
                }
            }
            // this is a creation script, indicating target version
            else
            {
                targetVersion = scriptName.Split('_')[2].ToLower().Split(_dbPrefix)[0].TrimEnd('.');
            }

            Version systemVersion = new Version(targetVersion);
            systemVersion = new Version(systemVersion.Major, systemVersion.Minor, systemVersion.Build, 0);

            return systemVersion;
        }

        /// <summary>
        /// Anything that is not an upgrade script starts from 1.0.0.0.
        /// </summary>
        public Version GetSourceVersion(string scriptName)
        {
            var systemVersion = new Version(scriptName.ToLower().Contains("upgrade") ? scriptName.Split('_')[2].ToLower().Split(_dbPrefix)[0].TrimEnd('.') : "1.0.0.0");
            systemVersion = new Version(systemVersion.Major, systemVersion.Minor, systemVersion.Build, 0);
            return systemVersion;
        }

        public int Compare(string x, string y)
        {
            Version xx = GetTargetVersion(x);
            Version yy = GetTargetVersion(y);

            return xx.CompareTo(yy);
        }

        /// <summary>
        /// Moves to a later script only when its target is higher than the current pick and not
        /// above the service version. For example, targets 4.0.0, 5.0.0 and 6.0.0 with service
        /// version 5.2.0 pick 5.0.0. A null service version keeps the first script, and an empty
        /// list throws.
        /// </summary>
        public string GetCorrectCreationScript(List<string> scripts, Version ldapServiceVersion)
        {
            Logger.Debug("Selecting the correct creation script to run....");
            string retVal = scripts[0];
            // Math.Max turns missing parts, reported as -1, into 0.
            Version serviceVersion = ldapServiceVersion == null ? null : new Version(ldapServiceVersion.Major, ldapServiceVersion.Minor, Math.Max(ldapServiceVersion.Build, 0), Math.Max(ldapServiceVersion.Revision, 0));
            for (int i = 1; i < scripts.Count; i++)
            {
                Version currentScriptVersion = GetTargetVersion(scripts[i]);
                if (GetTargetVersion(retVal) < currentScriptVersion)
                {
                    if (currentScriptVersion <= serviceVersion)
                    {
                        retVal = scripts[i];
                    }
                }
            }

            Logger.Debug("Finished selecting the correct creation script, creation script selected is {0} ", retVal);
            return retVal;
        }
    }
}
