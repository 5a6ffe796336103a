/*
 * Handles a broker DeployLacRulesCommand for one plugin type and tenant. It resolves the
 * credential, checks that License Allocation Control is available and enabled, and loads protected
 * credentials when the credential store requires them. It then gathers whitelisted tenant context
 * ids and calls the plugin's ProcessDeployCommand with one of three argument sets. Every outcome,
 * including failed checks and caught exceptions, goes through GetbrokerCommandResponse. That
 * method writes a serialized DeployLacRulesCommandResponse into the incoming Command and returns
 * the same mutated Command. Country names come from CountriesSettings and are passed to every
 * plugin call.
 */
#nullable disable
using System.Text.Json;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Cache;
using BravaTia.CloudBrokerAgent.Application.Common.Extensions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;

namespace BravaTia.CloudBrokerAgent.Application.Workers
{
    public class PluginsAllocationExternalWorker : IPluginsAllocationExternalWorker
    {
        private readonly IPersistorService _persistorService;
        private readonly ILogger<PluginsAllocationExternalWorker> _logger;
        private readonly IMediator _sender;
        /// <summary>
        /// Read once from the options value in the constructor and passed unchanged to each plugin
        /// deploy call.
        /// </summary>
        private readonly List<Country> _countries;

        public PluginsAllocationExternalWorker(ILogger<PluginsAllocationExternalWorker> logger, IMediator sender,
            IOptions<CountriesSettings> countriesSettings, IPersistorService persistorService)
        {
            _persistorService = persistorService;
            _logger = logger;
            _sender = sender;
            _countries = countriesSettings.Value.Names;
        }

        /// <summary>
        /// Sends the protected-credential query for the given id without a cancellation token.
        /// ProcessDeployCommand passes the credential's CredentialId here.
        /// </summary>
        private async Task<ProtectCredentialsDto> GetProtectedDataAsync(int Id)
        {
            return await _sender.Send(new GetProtectCredentialByPluginIdQuery(Id));
        }
        
        private List<string> GetWhiteListData(int credentialId)
        {
            _logger.LogDebug("Getting whitelist data for CredentialId: {CredentialId}", credentialId);
            var whiteList = _persistorService.GetListedTenantsDataByCredentialId(credentialId);
            // Returns the context-id list only when the whitelist exists and WhiteListedTenantData
            // has at least one element. A missing whitelist, or one with no tenant data, yields
            // null, and the plugin receives that null.
            var whiteListamap = whiteList?.WhiteListedTenantData.Any() == true ? whiteList.WhiteListedTenantContextId : null;
            _logger.LogDebug("Whitelist data retrieved for CredentialId: {CredentialId}, Count: {Count}", credentialId, whiteListamap?.Count ?? 0);
            return whiteListamap;
        }
        
        /// <summary>
        /// Runs the checks in order and returns at the first failure with an Error response. It
        /// never returns null and always hands back the same Command instance with Response and
        /// Status filled in.
        /// </summary>
        public async Task<Command> ProcessDeployCommand(DeployLacRulesCommand deployLacRulesCommand,
            Command command, PluginType pluginType,
            string tenantId,
            string ugsData, CancellationToken cancellationToken)
        {
            _logger.LogInformation("Starting ProcessDeployCommand for PluginType: {PluginType}, TenantId: {TenantId}", pluginType, tenantId);
            
            try
            {
                // Step 2: Get Credentials
                _logger.LogDebug("Step 2: Getting credentials for plugin");
                var credential = await GetCredentialsAsync(pluginType, tenantId, cancellationToken);
                
                // No matching credential for this plugin type and tenant ends processing before
                // any plugin code runs.
                if (credential == null)
                {
                    _logger.LogWarning("Step 2 Failed: Credential not found for PluginType: {PluginType}, TenantId: {TenantId}", 
                        pluginType, tenantId);
                    return GetbrokerCommandResponse(deployLacRulesCommand, command, "Credential doesn't exist in BravaTia.CloudBrokerAgent.", BrokerCommandResultStatus.Error);
                }
                
                _logger.LogDebug("Step 2 Success: Credential found for PluginType: {PluginType}", credential.PluginType);
            
                // Step 3: Check LAC Availability
                _logger.LogDebug("Step 3: Checking if LAC is available for plugin");
                // Availability is decided from the pluginType argument's attribute, not from the
                // resolved credential.
                if (!PluginOptionAttribute.IsLACAvailable(pluginType))
                {
                    _logger.LogWarning("Step 3 Failed: License Allocation Control is not available for Plugin '{PluginType}'", credential.PluginType);
                    return GetbrokerCommandResponse(deployLacRulesCommand, command, $"License Allocation Control is not available for Plugin '{credential.PluginType}'.", BrokerCommandResultStatus.Error);
                }
                _logger.LogDebug("Step 3 Success: LAC is available for plugin");
            
                // Step 4: Check LAC Enabled
                _logger.LogDebug("Step 4: Checking if LAC is enabled for credential");
                if (!credential.LACEnabled)
                {
                    _logger.LogWarning("Step 4 Failed: License Allocation Control is disabled for Plugin '{PluginType}'", credential.PluginType);
                    return GetbrokerCommandResponse(deployLacRulesCommand, command, $"License Allocation Control is disabled for Plugin '{credential.PluginType}'.", BrokerCommandResultStatus.Error);
                }
                _logger.LogDebug("Step 4 Success: LAC is enabled for credential");
            
                // Step 6: Get Protected Data
                _logger.LogDebug("Step 6: Checking for protected credentials");
                // Protected data is fetched only when the store is protected and the plugin
                // accepts external user data. In every other case it stays null, which the later
                // branches depend on.
                var protectedData = (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable()) 
                    ? await GetProtectedDataAsync(credential.CredentialId) 
                    : null;
                
                if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable())
                {
                    if (protectedData != null)
                    {
                        _logger.LogDebug("Step 6 Success: Protected credentials retrieved");
                    }
                    else
                    {
                        _logger.LogWarning("Step 6 Warning: Protected credentials expected but not found");
                    }
                }
                else
                {
                    _logger.LogDebug("Step 6 Skipped: Protected credentials not required");
                }
            
                // Step 7: Get Whitelist Data
                _logger.LogDebug("Step 7: Getting whitelist data");
                var wlData = GetWhiteListData(credential.CredentialId);
                _logger.LogDebug("Step 7 Success: Whitelist data retrieved, found {WhiteListCount} entries", wlData?.Count ?? 0);
                
                // Step 8: Execute Plugin Command
                _logger.LogDebug("Step 8: Executing plugin ProcessDeployCommand");
                DeployLacRulesCommandResponse response;
                // The plugin overload is chosen by what protected data exists. With protected data
                // and a non-empty AccountUrl, the AccountUrl is passed. With protected data but an
                // empty AccountUrl, credential.SSO is passed in that position. Without protected
                // data, the overload without user name and password is used. A null UserName or
                // Password becomes an empty string, and a null SafeDecrypt result also becomes
                // empty.
                if (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable() 
                    && protectedData != null && !string.IsNullOrEmpty(protectedData.AccountUrl))
                {
                    response = await credential.Plugin.ProcessDeployCommand(deployLacRulesCommand,
                        _countries, protectedData.UserName ?? string.Empty,
                        (Encryption.SafeDecrypt(protectedData.Password ?? string.Empty) ?? string.Empty), protectedData.AccountUrl, wlData);
                }
                else
                {
                    response = (credential.IsProtectedCredentialStore && credential.Plugin.IsExternalUserDataApplicable() && protectedData != null)
                        ? await credential.Plugin.ProcessDeployCommand(deployLacRulesCommand,
                            _countries, protectedData.UserName ?? string.Empty,
                            (Encryption.SafeDecrypt(protectedData.Password ?? string.Empty) ?? string.Empty), credential.SSO,
                            wlData)
                        : await credential.Plugin.ProcessDeployCommand(deployLacRulesCommand,
                            _countries, wlData);
                }
                _logger.LogDebug("Step 8 Completed: Plugin ProcessDeployCommand executed with status: {Status}", response.Status);
            
                // Step 9: Return Response
                _logger.LogDebug("Step 9: Processing plugin response");
                // Only an explicit Error status counts as failure. Any other plugin status is
                // reported as Success, using the plugin's message in both cases.
                if (response.Status == BrokerCommandResultStatus.Error)
                {
                    _logger.LogWarning("Step 9 Failed: Plugin returned error status");
                    return GetbrokerCommandResponse(deployLacRulesCommand, command, response.Message, BrokerCommandResultStatus.Error);
                }
            
                _logger.LogInformation("Step 9 Success: ProcessDeployCommand completed successfully for Plugin '{PluginType}'", credential.PluginType);
                return GetbrokerCommandResponse(deployLacRulesCommand, command, response.Message, BrokerCommandResultStatus.Success);
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged and turned into an Error response carrying
                // ex.Message rather than rethrown.
                _logger.LogError(ex, "ProcessDeployCommand failed at step execution for PluginType: {PluginType}, TenantId: {TenantId}", pluginType, tenantId);
                return GetbrokerCommandResponse(deployLacRulesCommand, command, ex.Message, BrokerCommandResultStatus.Error);
            }
        }

        /// <summary>
        /// Builds the broker reply from the first server of the request only. Servers must hold at
        /// least one entry, or the dereference below throws.
        /// </summary>
        private static Command GetbrokerCommandResponse(DeployLacRulesCommand deployLacRulesCommand, Command command,
            string message,
            BrokerCommandResultStatus brokerCommandResultStatus)
        {
            // The inner response echoes the request's Id and Vendor, so the broker can match the
            // reply to the command it sent.
            var deployLacRulesCommandResponse = new DeployLacRulesCommandResponse
            {
                Id = deployLacRulesCommand.Id,
                Vendor = deployLacRulesCommand.Vendor,
                Servers =
                [
                    new ServerResponse
                    {
                        Port = deployLacRulesCommand.Servers.FirstOrDefault()!.Port,
                        ServerName = deployLacRulesCommand.Servers.FirstOrDefault()!.ServerName
                    }
                ],
                Message = message,
                Status = brokerCommandResultStatus
            };

            // Request metadata is copied across unchanged, and CommandResponse holds the inner
            // response as a JSON string. Status is the enum name, for example "Error" or
            // "Success".
            var cloudbrokeragentResponse = new CloudBrokerAgentCommandResponse
            {
                CommandData = command.Request.CommandData,
                CommandResponse = JsonSerializer.Serialize(deployLacRulesCommandResponse),
                BrokerId = command.Request.BrokerId,
                CommandKey = command.Request.CommandKey,
                GeneratedId = command.Request.GeneratedId,
                CommandName = command.Request.CommandName,
                HostName = command.Request.HostName,
                Id = command.Request.Id,
                PlugInType = command.Request.PlugInType,
                Message = deployLacRulesCommandResponse.Message,
                Status = brokerCommandResultStatus.ToString()
            };
            command.Response = cloudbrokeragentResponse;
            // SendStatus is set to Success for both successful and failed deploys. The deploy
            // outcome is carried by Status and by the serialized response.
            command.SendStatus = ExecutionStatus.Success;
            command.Status = brokerCommandResultStatus;
            return command;
        }

        /// <summary>
        /// Returns the plugin credential list from GlobalCache under "PluginCredentialsList",
        /// querying and storing it on a miss. A null query result is cached as null, so the next
        /// call queries again.
        /// </summary>
        private async Task<IList<PluginCredentialDetailsDto>>
            GetAllPlugin(CancellationToken cancellationToken)
        {
            var plugin =
                GlobalCache.GetObjectFromCache("PluginCredentialsList");
            if (plugin != null)
            {
                return (IList<PluginCredentialDetailsDto>)plugin;
            }

            plugin =
                await _sender.Send(new GetAllCredentialsPluginsDetailsQuery(), cancellationToken);
            GlobalCache.SaveObjectToCache("PluginCredentialsList",
                plugin);
            return (IList<PluginCredentialDetailsDto>)plugin;
        }

        /// <summary>
        /// Returns the first credential the query yields for this plugin type and tenant. A null or
        /// empty result gives null, which ProcessDeployCommand turns into the "Credential doesn't
        /// exist" error.
        /// </summary>
        private async Task<CredentialsConvertedDto> GetCredentialsAsync(
            PluginType pluginType, string tenantId, 
            CancellationToken cancellationToken)
        {
            _logger.LogDebug("Getting credentials for PluginType: {PluginType}, TenantId: {TenantId}", pluginType, tenantId);
            
            var credentials = await _sender.Send(
                new GetAllCredentialsByPluginQuery(pluginType, tenantId), cancellationToken);
            var credential = credentials?.Any() == true ? credentials.FirstOrDefault() : null;
            
            if (credential != null)
            {
                _logger.LogDebug("Credentials found for PluginType: {PluginType}", pluginType);
            }
            else
            {
                _logger.LogDebug("No credentials found for PluginType: {PluginType}, TenantId: {TenantId}", pluginType, tenantId);
            }
            
            return credential;
        }
    }
}
