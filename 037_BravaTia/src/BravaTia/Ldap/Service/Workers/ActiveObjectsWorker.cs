/*
 * Serves active objects of a requested type from the database, refreshing them first when they are
 * due. GetActiveObjectsAsync stores the force flag in _forceRefresh, and RefreshUsersAsync then
 * consults NeedRefreshActiveUsers. After a refresh, the time is recorded in the shared service
 * config and, outside SaaS mode, in the cache that the staleness check reads. Errors are written
 * into the returned response rather than thrown.
 */
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using Microsoft.Extensions.Logging;

namespace BravaTia.Ldap.Service.Workers
{
    public class ActiveObjectsWorker : BaseWorker, IActiveUsersWorker
    {
        private readonly IActiveUsersRefresh _activeUsersRefresh;
        private readonly ILdapServiceConfigFactory _ldapServiceConfig;
        private readonly IDalActiveObjects _dalActiveObjects;
        private IList<ActiveObject> _activeUsers;
        /// <summary>
        /// Set at the start of every GetActiveObjectsAsync call and read only through
        /// NeedRefreshActiveUsers.
        /// </summary>
        private bool _forceRefresh;

        public ActiveObjectsWorker(ILogger<ActiveObjectsWorker> logger, ILdapServiceAppConfig appConfig, IActiveUsersRefresh activeUsersRefresh, ILdapServiceConfigFactory ldapServiceConfig, IDalActiveObjects dalActiveObjects) : base(logger, appConfig)
        {
            _activeUsersRefresh = activeUsersRefresh;
            _ldapServiceConfig = ldapServiceConfig;
            _dalActiveObjects = dalActiveObjects;
        }

        public async Task<JalderenActiveObjectsResponse> GetActiveObjectsAsync(bool forceRefresh, ActiveObjectType objectType)
        {
            Logger.LogDebug($"ActiveObjectsWorker::Start GetActiveUsersAsync");
            _forceRefresh = forceRefresh;
            var response = new JalderenActiveObjectsResponse();
            try
            {
                 // The refresh must come before the read so the query sees the updated rows; a
                 // refresh failure skips the read and lands in the catch.
                 await RefreshUsersAsync();
                _activeUsers = await _dalActiveObjects.GetActiveObjectsFromDbAsync(objectType);
                 response.Objects = _activeUsers;

                Logger.LogDebug("ActiveObjectsWorker::Finish GetActiveUsersAsync");
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, "ActiveObjectsWorker::GetActiveObjectsAsync Error GetActiveUsers", "");
            }

            return response;
        }


        private async Task RefreshUsersAsync()
        {
            if (NeedRefreshActiveUsers)
            {
                await _activeUsersRefresh.ProcessRefreshAsync();

                // Timestamps are written only after ProcessRefreshAsync returns, so a failed
                // refresh keeps the old time and the next call tries again.
                _ldapServiceConfig.Config.ActiveUsersRefreshDate = DateTime.UtcNow;
                if (!AppConfig.SaasMode)
                {
                    CacheHelper.SaveObjectToCache(CacheHelper.ActiveUsersRefreshDateKey, DateTime.UtcNow);
                }
            }
        }

        private bool NeedRefreshActiveUsers
        {
            get
            {
                // A forced call or SaaS mode skips the cache check; SaaS mode also never writes
                // the cache in RefreshUsersAsync, so every call there refreshes.
                if (_forceRefresh || AppConfig.SaasMode)
                {
                    return true;
                }

                var activeUsersLastRefreshed = (DateTime?)CacheHelper.GetObjectFromCache(CacheHelper.ActiveUsersRefreshDateKey);
                if (activeUsersLastRefreshed == null)
                {
                    return true;
                    // after configuration we have the cache removed, refresh is needed.
                }

                // The comparison is strict: with a 24-hour interval, a refresh 25 hours ago
                // triggers another, but one exactly 24 hours ago does not.
                var hours = (DateTime.UtcNow - activeUsersLastRefreshed.Value).TotalHours;
                return hours > AppConfig.ActiveUsersRefreshIntervalHours;
            }
        }
    }
}
