/*
 * Quartz job that creates the missing DSS database for cloud customers. It fetches the customer
 * list over HTTP and picks accounts that use DSS but have no DSS database. For each one it runs
 * the upgrade service with database creation, and on success it patches the cloud account to
 * report the database. A failure for one customer is logged and the loop moves on; any exception
 * ends the run and is logged in Execute.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Quartz;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Jobs {
    [DisallowConcurrentExecution]
    public class CreateResourcesJob : IJob {
        private readonly ILogger<CreateResourcesJob> _logger;
        private readonly IHttpApiWorker _httpApiWorker;
        private readonly IUpgradeService _upgradeService;

        public CreateResourcesJob(ILogger<CreateResourcesJob> logger, IHttpApiWorker httpApiWorker, IUpgradeService upgradeService) {
            _logger = logger;
            _httpApiWorker = httpApiWorker;
            _upgradeService = upgradeService;
        }

        public async Task Execute(IJobExecutionContext context) {
            try {
                await CreateCloudDbsForCustomers();
                _logger.LogDebug("CreateResourcesJob finished creating resources for cloud");
            }
            catch (Exception ex) {
                _logger.LogError(ex, "Failed to execute CreateResourcesJob");
            }
        }

        private async Task CreateCloudDbsForCustomers() {
            CustomersResponseInfo response = await _httpApiWorker.GetCloudCustomerNamesAsync();
            // An error response ends the run without any log entry; a null or empty account list
            // does the same.
            if (!response.IsError) {
                if (response.CloudAccounts == null || response.CloudAccounts.Count == 0) {
                    return;
                }
                // Lazy query, enumerated once by the loop below; only accounts with DssUsed true
                // and HasDssDb false yield a name.
                var customersWithMissingResources = response.CloudAccounts
                                               .Where(a => a.DssUsed && !a.HasDssDb)
                                               .Select(x => x.CustomerName);

                foreach (var customerName in customersWithMissingResources) {
                    var assemblyName = this.GetType().Assembly.GetName();
                    // The upgrade path creates the database (needCreateDb), using an empty config
                    // DTO and this assembly's name.
                    var resultCreatingDb = await _upgradeService.ProcessUpgradeAsync(assemblyName, new LdapServiceDbConfigDto(), customerName, true);
                    if (resultCreatingDb.HasError) {
                        _logger.LogError("An error occured while creating cloud DB for customer " + customerName + ", message: " + resultCreatingDb.ErrorMessage);
                    }
                    else {
                        _logger.LogInformation("Successfully created cloud DB for customer " + customerName);
                        // The patch sends the flags as they now stand: DssUsed and HasDssDb both
                        // true.
                        var cloudAccountForUpdate = new CloudAccount() { CustomerName = customerName, DssUsed = true, HasDssDb = true };
                        var resultUpdateCloud = await _httpApiWorker.PatchCloudAccountAsync(cloudAccountForUpdate);
                        // If the patch fails, only an error is logged. The database stays created,
                        // but the cloud's HasDssDb flag, which drives the filter above, is left
                        // unchanged by this run.
                        if (resultUpdateCloud) {
                            _logger.LogInformation("Successfully updated Cloud about created cloud DB for customer " + customerName);
                        }
                        else {
                            _logger.LogError("Unable to update Cloud about created cloud DB for customer " + customerName);
                        }
                    }
                }
            }
        }
    }
}
