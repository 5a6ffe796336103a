/*
 * Drives one create-or-upgrade run. It reads the current version, runs creation scripts when there
 * is none, runs any pending upgrade scripts and writes the version. It returns true on success,
 * and logs and rethrows any failure.
 */
using System;
using System.Threading.Tasks;
using NLog;

namespace BravaTia.Ldap.DbTools
{
    public class DbUpgradeProcess
    {
        private static readonly Logger Logger = Tools.GetDefaultLogger();

        public async Task<bool> RunUpgrade(DbTools.Interface.IDbServer selectedServer, Version ldapServiceVersion)
        {
            bool res = false;

            try
            {
                // This first reading decides both branches below; the later QueryVersion call does
                // not change it.
                var origDbVersion = selectedServer.QueryVersion();

                // the DB is empty - create the DB
                if (origDbVersion == null)
                {
                    // After the creation scripts run, the null original version also sends control
                    // into the upgrade block below, which rebuilds the list and runs any remaining
                    // scripts.
                    selectedServer.BuildUpgradeScriptsList();

                    var index = selectedServer.ExecuteDecider();
                    await selectedServer.ExecuteScripts(index);
                    // The returned version is not used here.
                    selectedServer.QueryVersion();
                }

                // Upgrade will happen when the db version is older than the service version
                if (origDbVersion == null || 
                    origDbVersion < new Version(ldapServiceVersion.Major, ldapServiceVersion.Minor, ldapServiceVersion.Build, 0))
                {
                    selectedServer.BuildUpgradeScriptsList();

                    var index = selectedServer.ExecuteDecider();

                    if (index == -1)
                    {
                        Logger.Info("No upgrade is needed.");
                    } else
                    {
                        Logger.Debug("Start upgrading DB. Executing scripts...");
                        await selectedServer.ExecuteScripts(index);
                        Logger.Debug("Upgrading db scripts finished successfully. Scripts executed successfully");
                    }

                    Logger.Info("Updating db version.");
                    // UpdateVersion's result is not checked; res becomes true either way.
                    selectedServer.UpdateVersion();
                    Logger.Info("DB Version updated successfully");
                    res = true;

                }
                else
                {
                    Logger.Info($"The DB is up-to-date, no upgrade is needed");
                    res = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Upgrade failed. Stopping upgrade process:");
                throw;
            }

            return res;
        }
    }
}
