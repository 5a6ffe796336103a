/*
 * Builds a Server with its license features from the plugin on a converted credential. The
 * plugin's own feature list is used when GetFeaturesAsync returns a task. When it returns null,
 * features are rebuilt from licenses instead: each license's users are fetched concurrently, and
 * usages and allocations are derived from them. A null credential and any caught exception are
 * written to the returned Server's status, not thrown.
 */
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Application.Workers
{
    public class PluginLicScannerWorker : IPluginLicScannerWorker
    {
        private readonly ILogger<PluginLicScannerWorker> _logger;
        private readonly AutoMapper.IMapper _mapper;

        public PluginLicScannerWorker(ILogger<PluginLicScannerWorker> logger, AutoMapper.IMapper mapper)
        {
            _logger = logger;
            _mapper = mapper;
        }

        public async Task<Server> GetServerLicenseDataAsync(CredentialsConvertedDto credential, string userId = "", string password = "")
        {
            var server = new Server();

            try
            {
                if (credential is null)
                {
                    server.WriteErrorServerStatus(_logger, "Not Found");
                    return server;
                }

                server = await credential.Plugin.GetServerAsync();

                // Only user id and password are forwarded, and only when the plugin accepts
                // external user data and both are non-empty; the account URL passed here is always
                // empty.
                var featuresTask = credential.Plugin.IsExternalUserDataApplicable() && !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password)
                    ? credential.Plugin.GetFeaturesAsync(false, userId, password, "")
                    : credential.Plugin.GetFeaturesAsync(false, "", "", "");

                if (featuresTask is not null)
                {
                    server.Features.AddRange(await featuresTask);
                }
                else
                {
                    var licensesTask = credential.Plugin.GetLicensesAsync();
                    if (licensesTask is null)
                    {
                        // A plugin with neither features nor licenses yields the server with no
                        // features added and no error status.
                        return server;
                    }

                    //Concurent thread
                    await Parallel.ForEachAsync(
                        await licensesTask,
                        async (lic, cancel) =>
                        {
                            var feature = _mapper.Map<Feature>(lic);

                            // One user query per license, keyed by its LicensePath; these queries
                            // run concurrently across licenses.
                            var usersTask = credential.Plugin.GetUsersAsync(license: lic.LicensePath);

                            var users = await usersTask;

                            //Calculate the usages only for the plugins that it is applicable
                            if (credential.Plugin.HasUsages)
                            {
                                Func<UserPlugin, Usage> mapper = (x) => _mapper.Map<Usage>(x);
                                feature.Usages = users.Select(mapper).ToList();
                            }
                            else
                            {
                                // Without usage support only InUse is zeroed; Usages keeps
                                // whatever the mapper produced.
                                feature.InUse = 0;
                            }

                            //Parse allocations
                            feature.Allocations = users.Select(x => new Allocation()
                            {
                                Name = x.Username,
                                NumberOfLics = x.NumberOfLicenses,
                                StartTimeUtc = x.CreatedAt.ToMilliseconds(),
                                WorkStation = x.Workstation
                            }).ToList();

                            // Parallel.ForEachAsync runs the bodies concurrently and List<T> is
                            // not safe for concurrent Add, so the appends are serialized; feature
                            // order follows completion order, not license order.
                            lock (server.Features)
                            {
                                server.Features.Add(feature);
                            }
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                server.WriteErrorServerStatus(ex, _logger);
            }

            return server;
        }
    }
}
