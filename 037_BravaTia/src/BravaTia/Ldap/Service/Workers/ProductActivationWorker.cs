/*
 * Runs a product activation for one account through the upgrade service, with a time limit taken
 * from configuration, and turns a timeout into a plain exception.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class ProductActivationWorker : BaseWorker, IProductActivationWorker
    {
        private readonly IUpgradeService _upgradeService;

        public ProductActivationWorker(
            ILogger<ProductActivationWorker> logger,
            ILdapServiceAppConfig appConfig,
            IUpgradeService upgradeService
        ) 
            : base(logger, appConfig)
        {
            _upgradeService = upgradeService;
        }

        public async Task<BaseResponse> HandleProductActivationRequestAsync(string accountId, bool clearEntitiesRelations)
        {
            // The application name passed on is the AssemblyName of the assembly containing this
            // worker.
            var applicationName = GetType().Assembly.GetName();

            var tokenSource = new CancellationTokenSource();
            try
            {
                // Example: a configured value of 300 seconds cancels the token after 300000 ms.
                tokenSource.CancelAfter(AppConfig.CloudProductActivationTimeoutSeconds * 1000);     // Convert seconds to milliseconds
                var response = await _upgradeService.ProcessUpgradeAsync(applicationName, new LdapServiceDbConfigDto(), accountId, true, tokenSource.Token, clearEntitiesRelations);

                return response;
            }
            catch (OperationCanceledException ex)
            {
                Logger.LogError($"HandleProductActivationRequestAsync for account {accountId} reached timeout: {ex.Message}");
                throw new Exception("Product Activation timeout");
            }
            finally
            {
                tokenSource.Dispose();
            }
        }
    }
}
