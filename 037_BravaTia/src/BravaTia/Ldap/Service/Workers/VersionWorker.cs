/*
 * Records the running assembly's version in the version store only when no version data exists
 * yet. SaveVersion logs and rethrows its errors. CheckLdapServiceVersion then logs them again and
 * swallows them, so the caller receives no exception.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;

namespace BravaTia.Ldap.Service.Workers
{
    public class VersionWorker : BaseWorker, IVersionWorker
    {
        private readonly IDalVersion _dalVersion;
        public VersionWorker(ILogger<VersionWorker> logger, ILdapServiceAppConfig appConfig, IDalVersion dalVersion) : base(logger, appConfig)
        {
            _dalVersion = dalVersion;
        }

        public async Task CheckLdapServiceVersion()
        {
            try
            {
                // When HasVersionData returns true, the method returns without comparing versions
                // or saving anything.
                if (_dalVersion.HasVersionData())
                {
                    return;
                }

                await SaveVersion();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error CheckLdapServiceVersion");
            }
        }

        private async Task SaveVersion()
        {
            try
            {
                AssemblyName currentVersion = GetType().Assembly.GetName();

                var svcVersion = new LdapServiceVersion
                {
                    Major = currentVersion.Version.Major,
                    Minor = currentVersion.Version.Minor,
                    Build = currentVersion.Version.Build,
                    Revision = currentVersion.Version.Revision,
                    VersionName = currentVersion.Version.ToString()
                };
                await _dalVersion.SaveVersionData(svcVersion);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error SaveVersion");
                throw;
            }
        }
    }
}
