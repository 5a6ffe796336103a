/*
 * Async gateway to the broker hub that sends usage, LAC, configuration, composite, alert,
 * command-result and AI usage messages, checks connectivity, polls for commands and downloads an
 * installer. Every Send method takes a compress flag that defaults to false. Only configuration
 * and command-result sends, connection checks, command polling and the installer download name a
 * receiverId.
 */
using BravaTia.BrokerClient.Models.AIProxy.Usage;
using BravaTia.BrokerClient.Models.Alert;
using BravaTia.BrokerClient.Models.BrokerUsageReport;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.BrokerComposite;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Command.Response;
using BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;
using BravaTia.BrokerClient.Models.LAC.LACMessage;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using Microsoft.AspNetCore.Http;

namespace BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

public interface IBrokerHubConnectorService
{
    bool IsEnabled { get; }

    Task SendUsageReportRequestAsync(BrokerUsageReportMessage cloudBrokerAgentUsageReportMessage, bool compress = false, 
        CancellationToken cancellationToken = default);

    Task SendLACRequestAsync(CloudBrokerAgentLACMessage cloudBrokerAgentLACMessage, bool compress = false, 
        CancellationToken cancellationToken = default);

    /// <summary>
    /// One overload checks a receiver by id; the other takes the receiver's details as a
    /// BrokerHubReceiverDto instead.
    /// </summary>
    Task<bool> GetConnectionCheck(int receiverId, CancellationToken cancellationToken = default);

    Task<bool> GetConnectionCheck(BrokerHubReceiverDto brokerHubReceiverDto, CancellationToken cancellationToken = default);

    Task SendConfigurationRequestAsync(int receiverId,
        CloudBrokerAgentConfigurationRequest brokerConfigurationRequest, bool compress = false, 
        CancellationToken cancellationToken = default);

    Task SendCompositeRequestAsync(CloudBrokerAgentCompositeMessage brokerCompositeMessage, bool compress = false, 
         CancellationToken cancellationToken = default);

    /// <summary>
    /// A false connected flag and a true flag with a null command are distinct results, so an
    /// unreachable hub can be told apart from one that has no command.
    /// </summary>
    Task<(bool connected, CommandResponseDto? command)> GetCommand(int receiverId, string hostName, string brokerid, 
        CancellationToken cancellationToken = default);

    Task SendAlertRequestAsync(BrokerClient.Models.Alert.CloudBrokerAgentAlertMessage<SAASAgentAlert> cloudBrokerAgentAlertMessage, bool compress = false,
        CancellationToken cancellationToken = default);
    
    Task SendCommandResultRequestAsync(int receiverId, CloudBrokerAgentCommandResponse cloudBrokerAgentCommandResponse, 
        bool compress = false, CancellationToken cancellationToken = default);

    Task SendAIUsageBatchRequestAsync(AIProxyUsageBatchRequest batchRequest, bool compress = false,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The result is nullable, so check it for null before use; it is the same IFormFile type that
    /// IMsiValidator.ValidateFileAsync accepts.
    /// </summary>
    Task<IFormFile?> UploadNewMsiInstallerVersion(int receiverId, CancellationToken cancellationToken = default);
}
