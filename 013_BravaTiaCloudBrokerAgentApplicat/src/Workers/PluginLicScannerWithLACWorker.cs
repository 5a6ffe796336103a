/*
 * Fetches a server description and its license features, along with LAC data and expiration
 * strings, from the plugin on a converted credential. When the plugin supports database queries,
 * it first looks up the persisted credentials for that plugin type so it can pass the scanned
 * credential's last update time to the plugin as a resume point. It then picks the plugin call
 * from what the plugin supports and which of user id, password and account URL are non-empty.
 * Failures inside the try block are written to the returned Server through WriteErrorServerStatus,
 * not thrown; the persistence lookup runs before that block.
 */
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Application.Workers
{
    public class PluginLicScannerWithLACWorker : IPluginLicScannerWithLACWorker
    {
        private readonly ILogger<PluginLicScannerWithLACWorker> _logger;
        private readonly AutoMapper.IMapper _mapper;
        /// <summary>
        /// Overwritten on each DB-query call with the persisted credential that matches the scanned
        /// one, or null; the worker instance keeps it between calls.
        /// </summary>
        private Credential _credential;
        /// <summary>
        /// Replaced on each DB-query call with every persisted credential of the plugin type.
        /// </summary>
        private List<Credential> _credentialList;
        private readonly IPersistorService _persistorService;

        public PluginLicScannerWithLACWorker(ILogger<PluginLicScannerWithLACWorker> logger, IPersistorService persistorService, AutoMapper.IMapper mapper)
        {
            _logger = logger;
            _mapper = mapper;
            _persistorService = persistorService;
        }

        public async Task<(Server server, (List<object> lacData, List<string> expirationData) data)> GetServerLicenseDataAsync(CredentialsConvertedDto credential,
                                                                                                                               string userId = "",
                                                                                                                               string password = "",
                                                                                                                               string accountUrl = "")
        {
            // Stays null unless the plugin supports DB queries and a persisted credential with the
            // same Id is found; a null value is passed to the plugin as it is.
            DateTime? lastSync = null;

            if (credential is not null && credential.Plugin.IsDBQueryApplicable())
            {
                _credentialList = _persistorService.GetCredentialsByPlugin(credential.PluginType);
                if (_credentialList.Count != 0)
                {
                    // When several credentials share the plugin type, the scanned one's last update
                    // is used as the resume point.
                    _credential = _credentialList.Find(c => c.Id == credential.CredentialId);
                    // If no persisted credential matches CredentialId, Find returns null and the
                    // null-conditional leaves lastSync null.
                    lastSync = _credential?.ScanStatus.LastUpdate;
                }
                else
                {
                    lastSync = null;
                }
            }

            var server = new Server();

            // Starts as two empty lists, which the error paths return unchanged.
            var lacData = (lacData: new List<object>(), expirationData: new List<string>());

            try
            {
                if (credential is null)
                {
                    server.WriteErrorServerStatus(_logger, "Not Found");
                    return (server, (new List<object>(), new List<string>()));
                }

                server = await credential.Plugin.GetServerAsync();

                // Choice order: DB-query plugins get lastSync; otherwise external-user plugins get
                // all three values when none is empty, or user id and password with an empty
                // account URL; every other case passes empty strings. Example: an external-user
                // plugin with userId and password set and accountUrl empty takes the third branch.
                var featuresTask = credential.Plugin.IsDBQueryApplicable()
                    ? credential.Plugin.GetFeaturesWithLACDataIncludingDateTimeAsync(false, lastSync)
                    : credential.Plugin.IsExternalUserDataApplicable() && !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(accountUrl)
                    ? credential.Plugin.GetFeaturesWithLACDataAsync(false, userId, password, accountUrl)
                    : credential.Plugin.IsExternalUserDataApplicable() && !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(password)
                    ? credential.Plugin.GetFeaturesWithLACDataAsync(false, userId, password, "")
                    : credential.Plugin.GetFeaturesWithLACDataAsync(false, "", "", "");

                if (featuresTask is not null)
                {
                    var result = await featuresTask;
                    // A null feature list is reported as an error, and lacData stays empty even if
                    // the plugin returned some.
                    if (result.Item1 is not null)
                    {
                        server.Features.AddRange(result.Item1);
                        lacData = result.Item2;
                    }
                    else
                    {
                        server.WriteErrorServerStatus(_logger, "Method give null for the service");
                    }
                }
                else
                {
                    server.WriteErrorServerStatus(_logger, "Method not define for the service");
                }
            }
            catch (Exception ex)
            {
                server.WriteErrorServerStatus(ex, _logger);
            }

            return (server, lacData);
        }
    }
}
