/*
 * Rebuilds the stored set of active user objects from an external list. ProcessRefreshAsync
 * refreshes the User type, and ProcessRefreshByTypeAsync picks the source from
 * AppConfig.UseDsConnector. The source is either an HTTP GET to a URL built from the service
 * config or a call to _jalderenApiWorker. The resulting list then goes to the _dalActiveObjects
 * add and delete calls. Each layer logs a failure and rethrows it, so the caller sees the original
 * exception.
 */
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using Microsoft.Extensions.Logging;

namespace BravaTia.Ldap.Service.Workers
{
    public class ActiveObjectsRefresh : BaseWorker, IActiveUsersRefresh
    {
        private readonly IJalderenApiWorker _jalderenApiWorker;
        private readonly IDalActiveObjects _dalActiveObjects;
        private readonly IHttpApiWorker _httpApiWorker;
        private readonly ILdapServiceConfigFactory _ldapServiceConfig;
        private readonly ILdapServiceRequestSettings _requestSettings;

        public ActiveObjectsRefresh(ILogger<ActiveObjectsRefresh> logger, ILdapServiceAppConfig appConfig, IJalderenApiWorker jalderenApiWorker, IDalActiveObjects dalActiveObjects, ILdapServiceConfigFactory ldapServiceConfig, ILdapServiceRequestSettings requestSettings, IHttpApiWorker httpApiWorker) : base(logger, appConfig)
        {
            _jalderenApiWorker = jalderenApiWorker;
            _dalActiveObjects = dalActiveObjects;
            _ldapServiceConfig = ldapServiceConfig;
            _httpApiWorker = httpApiWorker;
            _requestSettings = requestSettings;
        }

        /// <summary>
        /// Only ActiveObjectType.User is refreshed here, whatever object type a caller later reads
        /// from the database.
        /// </summary>
        public async Task ProcessRefreshAsync()
        {
            Logger.LogDebug("Start ProcessRefreshAsync");
            try
            {
                await ProcessRefreshByTypeAsync(ActiveObjectType.User);
                Logger.LogDebug("Finish ProcessRefreshAsync");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error Process Active Objects Refresh");
                throw;
            }
        }

        private async Task ProcessRefreshByTypeAsync(ActiveObjectType type)
        {
            List<string> jalderenActiveObjects;

            // The flag only chooses the source; both branches yield a list of strings, so the
            // persistence steps below do not depend on which one ran.
            if (AppConfig.UseDsConnector)
            {
                jalderenActiveObjects = await GetActiveObjectsFromUgsAsync();
            }
            else
            {
                jalderenActiveObjects = await GetActiveObjectsFromJalderenAsync(type);
            }
            
            // The add call runs before the delete call, and both get the identical list and type;
            // if the add throws, the delete never runs.
            await _dalActiveObjects.AddNewObjectsAsync(jalderenActiveObjects, type);
            await _dalActiveObjects.DeletedObjectsAsync(jalderenActiveObjects, type);
        }

        private async Task<List<string>> GetActiveObjectsFromUgsAsync()
        {
            try
            {
                // A non-empty SaaSCustomerName becomes a query string, e.g. "t1" gives
                // "?tenantId=t1"; null or empty adds nothing to the URL.
                var customerId = !string.IsNullOrEmpty(_requestSettings.SaaSCustomerName) ? $"?tenantId={_requestSettings.SaaSCustomerName}" : "";
                // The URL is host, a colon, the port, a slash, then the configured path plus any
                // query string; no scheme is added here, so the host value must carry its own.
                var url = $"{_ldapServiceConfig.Config.JalderenServiceHost}:{_ldapServiceConfig.Config.JalderenServicePort}/{AppConfig.UgsApiActiveUsers}{customerId}";
                
                return await _httpApiWorker.GetActiveUsersUgs(url);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error Get Active Users From UGS");
                throw;
            }
        }

        private async Task<List<string>> GetActiveObjectsFromJalderenAsync(ActiveObjectType type)
        {
            try
            {
                var jalderenActiveObjects = await _jalderenApiWorker.GetActiveObjectsAsync(new JalderenActiveObjectsRequest()
                {
                    ObjectType = type
                });
                return jalderenActiveObjects;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error Get Active Users From Jalderen");
                throw;
            }
        }
    }
}
