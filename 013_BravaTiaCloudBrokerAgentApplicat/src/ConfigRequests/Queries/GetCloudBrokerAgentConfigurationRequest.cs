/*
 * Builds the configuration request this agent reports: one server for the local host with one port
 * per stored credential, and one receiver pointing at the broker hub. Handle first turns each
 * persisted credential into a CredentialsConvertedDto through the inherited GetCredentialObject,
 * adding enabled and sync flags and, for supporting plugin types, a tenant configuration. It then
 * asks each credential's plugin for its server details to fill the ports, reads connector settings
 * for the receiver, and sends two mediator requests for IP and version. Host name, broker id and
 * output directory come from DNS and environment variables.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;


namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetCloudBrokerAgentConfigurationRequest : IRequest<CloudBrokerAgentConfigurationRequest>;

/// <summary>
/// GetCredentialObject comes from BaseCredentialsExtensions, which receives the service provider,
/// mapper and plugin settings from the constructor.
/// </summary>
public class GetCloudBrokerAgentConfigurationRequestHandler : BaseCredentialsExtensions, IRequestHandler<GetCloudBrokerAgentConfigurationRequest, CloudBrokerAgentConfigurationRequest>
{
    private readonly IPersistorService _persistorService;
    private readonly IMediator _mediator;
    private readonly BrokerHubConnectorSettings _brokerHubConnectorSettings;


    public GetCloudBrokerAgentConfigurationRequestHandler(IPersistorService persistorService,
        IServiceProvider serviceProvider, IMapper mapper, IOptions<PluginsSettings> pluginsOptions,
        IOptions<BrokerHubConnectorSettings> connectorConfig, IMediator mediator
        ) :

        base(serviceProvider, mapper, pluginsOptions)
    {
        _persistorService = persistorService;
        _mediator = mediator;
        _brokerHubConnectorSettings = connectorConfig?.Value;
    }
    

    public async Task<CloudBrokerAgentConfigurationRequest> Handle(GetCloudBrokerAgentConfigurationRequest request, CancellationToken cancellationToken)
    {
        var credentialsDtos = GetAllCredentialsByPluginQuery();

        return await GetCloudBrokerAgentConfigurationRequest(credentialsDtos);
    }

    private IList<CredentialsConvertedDto> GetAllCredentialsByPluginQuery()
    {
        var credentials =  _persistorService.GetAllCredentials();
        var credentialsDtos = new List<CredentialsConvertedDto>();

        foreach (var credential in credentials)
        {
            var credentialDto = GetCredentialObject(credential);
            credentialDto.IsEnabled = credential.IsEnabled;
            // IsSync is true only when the scan status equals SyncStatus.Success; any other status
            // reports unsynced.
            credentialDto.IsSync = credential.ScanStatus.Status == SyncStatus.Success;

            var pluginType = (PluginType)credential.PluginType;

            // Plugin types without specific configuration keep whatever GetCredentialObject set;
            // supported types always get a new object, left at its defaults unless the type is a
            // listed-tenants one.
            if (pluginType.IsSpecificConfigurationAvailable())
            {
                var brokerSpecificConfiguration = new BrokerSpecificConfiguration();

                if (pluginType.IsListedTenantsType())
                {
                    brokerSpecificConfiguration.IsAvailable = true;
                    brokerSpecificConfiguration.Type = SpecificConfigurationType.Tenants;

                    var listedTenantsData =
                        _persistorService.GetListedTenantsDataByCredentialId(credential.Id);

                    // With no stored tenant data, the configuration is still marked available with
                    // type Tenants but Value stays unassigned.
                    if (listedTenantsData is not null)
                    {
                        var listTenantsConfiguration = new ListTenantsConfiguration()
                        {
                            WhiteListedTenants = new(listedTenantsData.WhiteListedTenantContextId),
                            AvailableTenants = new(listedTenantsData.AvailableTenantsContextId)
                        };

                        // Value carries the white-listed and available tenant context ids as
                        // ListTenantsConfiguration JSON.
                        brokerSpecificConfiguration.Value = JsonConvert.SerializeObject(listTenantsConfiguration);
                    }
                }

                credentialDto.BrokerSpecificConfiguration = brokerSpecificConfiguration;
            }

            credentialsDtos.Add(credentialDto);
        }

        return credentialsDtos;
    }



    #region new Request
    /// <summary>
    /// The result holds exactly one server and one receiver; ports follow the order of the
    /// credentials list.
    /// </summary>
    private async Task<CloudBrokerAgentConfigurationRequest> GetCloudBrokerAgentConfigurationRequest(IList<CredentialsConvertedDto> credentialsDtos)
    {
        // Lower-casing keeps the server host and MachineName identical regardless of the case DNS
        // reports.
        var hostName = Dns.GetHostName().ToLowerInvariant() ?? throw new NotFoundException("No Host Name found");
        var brokerid = Environment.GetEnvironmentVariable("CloudBrokerAgentId").ToString();

        var servers = new List<BrokerConfigServer>();
        var recievers = new List<BrokerConfigReceiver>();

        var server = new BrokerConfigServer()
        {
            Host = hostName,

        };


        foreach (var cred in credentialsDtos)
        {

            // Plugins are queried one after another; an exception from any GetServerAsync call
            // propagates and no request is returned.
            var pluginServer = await cred.Plugin.GetServerAsync();
            var port = new BrokerConfigPort()
            {
                Name = pluginServer.PluginName,
                PortNumber = pluginServer.Port,
                LmType = pluginServer.LmType.GetDescriptionOrValue(),
                IsActive = cred.IsEnabled,
                IsSync = cred.IsSync,
                HostName = $"{pluginServer.Name}-{brokerid}",
                SampleRate = cred.PluginType.GetJobDetails().IntervalSeconds,
                Vendors = pluginServer.PluginName,
                BrokerSpecificConfiguration = cred.BrokerSpecificConfiguration
            };

            server.Ports.Add(port);
        }

        servers.Add(server);

#pragma warning disable 618

        var receiver = new BrokerConfigReceiver()
        {
            ActivateBuffering = false,
            Saas = new BrokerConfigSaasData()
            {
                WsdlLocation = string.IsNullOrEmpty(_brokerHubConnectorSettings.CloudLocation)
                    ? NormalizeBasePath(_brokerHubConnectorSettings.BaseUrl) : NormalizeBasePath(_brokerHubConnectorSettings.CloudLocation),
                Login = _brokerHubConnectorSettings.ClientId,
                Password = Encryption.Encrypt(_brokerHubConnectorSettings.ClientSecret),
                LoginSessionMinutes = 20
            },

            ReceiverUrl = string.IsNullOrEmpty(_brokerHubConnectorSettings.CloudLocation)
                    ? NormalizeBasePath(_brokerHubConnectorSettings.BaseUrl) : NormalizeBasePath(_brokerHubConnectorSettings.CloudLocation),
            IsActive = true,
            Ssl = false,
            Compressed = false,
            MaxNumberOfMessagesInBuffer = 0,
            MaxBufferFileSizeKb = 0,
            SendingTimeOut = 0,
            EntryId = "CloudBroker"
        };

        recievers.Add(receiver);

        // Ip and Version are awaited in sequence through the mediator; FileName joins the
        // CUOLDBROKERAGENTDIR directory with Cloudbrokerondesk.json.
        var config = new BrokerConfiguration()
        {
            AdvanceSetting = new BrokerConfigAdvanceSetting()
            {
                ConfiguratorLogLevel = "ALL",
                ServiceLogLevel = "ALL"
            },
            Ip = await _mediator.Send(new GetCloudBrokerAgentIpRequest()),
            Version = await _mediator.Send(new GetCloudBrokerAgentVersionRequest()),
            Servers = servers,
            Receivers = recievers,
            FileName = Path.Combine($"{Environment.GetEnvironmentVariable("CUOLDBROKERAGENTDIR").ToString()}",
                $"Cloudbrokerondesk.json"),
        };

        // The request is flagged offline with the DockerAgent source, stamped with the UTC zone id
        // and current UTC time, and reuses the broker id from the port host names.
        var configurationRequest = new CloudBrokerAgentConfigurationRequest()
        {
            Configuration = config,
            BrokerId = brokerid,
            IsOffline = true,
            Timezone = TimeZoneInfo.Utc.Id,
            MachineName = hostName,
            ServerLocalTime = GetDateTimeByTimeZone(TimeZoneInfo.Utc),
            Source = BrokerSource.DockerAgent,
        };

        return configurationRequest;
    }

    private static string NormalizeBasePath(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            if (!path.EndsWith('/'))
            {
                return path + '/';
            }
            return path;
        }
        return string.Empty;
    }

    /// <summary>
    /// Converts the current UTC time into the zone found by id; with TimeZoneInfo.Utc, as passed
    /// here, that is the current UTC time.
    /// </summary>
    private static DateTime GetDateTimeByTimeZone(TimeZoneInfo timeZoneInfo)
    {
        var timeInfo = TimeZoneInfo.FindSystemTimeZoneById(timeZoneInfo.Id);

        return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeInfo);
    }
    #endregion
}
