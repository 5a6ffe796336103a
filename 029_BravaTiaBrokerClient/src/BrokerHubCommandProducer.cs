using Microsoft.Extensions.Logging;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.BrokerClient.Models;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;
using BravaTia.Infrastructure.Messaging.Abstractions.Produce;
using BravaTia.Shared.Public.Enums;

namespace BravaTia.BrokerClient
{
    /// <summary>
    /// The Broker Hub Command Producer is responsible for producing and sending commands to the Broker Hub. 
    /// It acts as an intermediary component that receives command requests from various sources and forwards them to the Broker Hub for further processing.
    /// </summary>
    public class BrokerHubCommandProducer : IBrokerHubCommandProducer
    {
        /// <summary>
        /// Injected through the constructor and reused for every command; the producer keeps no
        /// other state between calls.
        /// </summary>
        private readonly ILogger<BrokerHubCommandProducer> _logger;
        private readonly IBrokerHubCommandHandler _brokerHubCommandHandler;
        /// <summary>
        /// The whole producer set is handed to the command handler on every call, so the handler
        /// decides which producers actually publish.
        /// </summary>
        private readonly IEnumerable<IBravaTiaKafkaProducer> _producers;

        public BrokerHubCommandProducer(ILogger<BrokerHubCommandProducer> logger, IEnumerable<IBravaTiaKafkaProducer> producers,
            IBrokerHubCommandHandler brokerHubCommandHandler)
        {
            _logger = logger;
            _brokerHubCommandHandler = brokerHubCommandHandler;
            _producers = producers;
        }

        /// <summary>
        /// Produces and sends a broker hub command.
        /// </summary>
        /// <param name="CommandId">The unique identifier for the command.</param>
        /// <param name="BokerCommandId">The broker hub command type.</param>
        /// <param name="Data">The data for the command.</param>
        /// <param name="UserName">The username of the user who issued the command.</param>
        /// <param name="Workstation">The name of the workstation where the command was issued.</param>
        /// <param name="Display">The display name of the user in case of checkout/remove license</param>
        /// <param name="Policy">The checkout policy for the command.</param>
        /// <param name="CRC">The CRC value for the command.</param>
        /// <param name="TenantId">The ID of the tenant associated with the command.</param>
        /// <param name="Vendor">(Optional) The vendor-specific information for the command. This parameter is optional since this is not important for most of the commands.</param>
        /// <param name="Port">(Optional) The port number for the command. This parameter is necessary in case LicenseServerId is not available</param>
        /// <param name="ServerName">(Optional) The server name for the command. This parameter is necessary alongside the port in case LicenseServerId is not available.</param>
        /// <param name="LicenseServerId">(Optional) The license server ID for the command.</param>
        public async Task ProduceCommand(string CommandId, BrokerCommands BokerCommandId, string Data, 
            string UserName, string Workstation, string Display, CheckoutPolicy Policy, string CRC, 
            string TenantId, string? Vendor = null , int? Port = null, string? ServerName = null,
            int? LicenseServerId = null, string? CommandDataHost = null)
        {
            // The command name in this log entry comes from the enum member's EnumMember value,
            // falling back to the lower-cased member name.
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing " + BokerCommandId.GetEnumMemberValue());

            // A target is required: at least one of LicenseServerId, Port or ServerName must be
            // supplied, or nothing is sent.
            if (LicenseServerId == null && Port == null && ServerName == null) throw new InvalidOperationException("Failed to produced the message as License Server Id ,Port & Server Name are not available. Please produced the mesage with License Server Id or combination of Port & Server Name");            
            // With null operands a lifted comparison yields false, so this branch is taken exactly
            // when LicenseServerId has a value, including zero or negative ids.
            if (LicenseServerId != null || LicenseServerId <= 0)
            {
                // A server id cannot be combined with a server name, so whitespace-only names are
                // ignored but any real name throws.
                if (!string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(ServerName)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
                // A port of zero or below is treated as absent and allowed alongside a server id.
                if (Port != null && Port > 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(Port)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
            }
            else
            {
                // Without a server id the command is addressed by name and port, so a blank name
                // is rejected here.
                if (string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as ServerName required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
                if (Port == null && Port <= 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as Port required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
            }
            // Host defaults to an empty string so the command data never carries a null host.
            BrokerCommandData CommandData = new BrokerCommandData()
            {
                Workstation = Workstation,
                Display = Display,
                UserName = UserName,
                Data = Data,
                Crc = CRC,
                Policy = Policy,
                Host = CommandDataHost ?? string.Empty
            };

            // Port is sent as zero when it was not supplied, so receivers see zero rather than
            // null for servers addressed by id.
            BrokerCommandRequest BrokerCommandRequestObj = new BrokerCommandRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                ServerName = ServerName,
                Port = Port.GetValueOrDefault(),
                LicenseServerID = LicenseServerId,
                Name = BokerCommandId.GetEnumMemberValue(),
                Key = (int)BokerCommandId,
            };

            // The payload is attached after construction, so the request is complete before the
            // timestamps are set and the request is handed off.
            BrokerCommandRequestObj.addCommandData(CommandData);
            // Local and UTC times are read by two separate DateTime.Now calls, so they can differ
            // by the time elapsed between the calls.
            BrokerCommandRequestObj.RequestTime = DateTime.Now;
            BrokerCommandRequestObj.RequestTimeUtc = DateTime.Now.ToUniversalTime();
            // The call completes only when the handler finishes, and exceptions from the handler
            // reach the caller unchanged.
            await _brokerHubCommandHandler.HandleEventAsync(BrokerCommandRequestObj, TenantId, _producers);
        }


        /// <summary>
        /// Produces and sends a broker hub command.
        /// </summary>
        /// <param name="CommandId">The unique identifier for the command.</param>
        /// <param name="Handle">The handle of the license to remove.</param>
        /// <param name="Feature">The feature of the license to remove.</param>
        /// <param name="UserName">The username of the user who issued the command.</param>
        /// <param name="Workstation">The name of the workstation where the command was issued.</param>
        /// <param name="Policy">The checkout policy for the command.</param>
        /// <param name="TenantId">The ID of the tenant associated with the command.</param>
        /// <param name="Vendor">(Optional) The vendor-specific information for the command. This parameter is optional since this is not important for most of the commands.</param>
        /// <param name="Port">(Optional) The port number for the command. This parameter is necessary in case LicenseServerId is not available</param>
        /// <param name="ServerName">(Optional) The server name for the command. This parameter is necessary alongside the port in case LicenseServerId is not available.</param>
        /// <param name="LicenseServerId">(Optional) The license server ID for the command.</param>
        public async Task ProduceRemoveLicenseCommandWithHandleFeature(string CommandId, string TenantId, string Handle,
            string Feature, string UserName, string? Workstation = null, CheckoutPolicy Policy = 0, string? Vendor = null, int? Port = null, string? ServerName = null,
            int? LicenseServerId = null, string? CommandDataHost = null)
        {
            // This variant removes a license by handle and feature, instead of by a raw data
            // string.
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing RemoveLicense HandleFeature");

            // The same target rules apply as in ProduceCommand: use a server id, or a server name
            // with a port, never both.
            if (LicenseServerId == null && Port == null && ServerName == null) throw new InvalidOperationException("Failed to produced the message as License Server Id ,Port & Server Name are not available. Please produced the mesage with License Server Id or combination of Port & Server Name");
            // The branch is taken whenever LicenseServerId has a value, because the second
            // comparison is false for null.
            if (LicenseServerId != null || LicenseServerId <= 0)
            {
                if (!string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(ServerName)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
                if (Port != null && Port > 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(Port)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as ServerName required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
                if (Port == null && Port <= 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as Port required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
            }

            // The command type is fixed to RemoveLicense, so callers cannot choose another command
            // here.
            var BokerCommandId = BrokerCommands.RemoveLicense;

            // Display and Crc are always sent empty, and null workstation or user name become
            // empty strings.
            LicenseRemoveBrokerCommandData CommandData = new LicenseRemoveBrokerCommandData()
            {
                Workstation = Workstation ?? string.Empty,
                Display = "",
                UserName = UserName ?? string.Empty,
                Handle = Handle,
                Feature = Feature,
                Crc = "",
                Policy = Policy,
                Host = CommandDataHost ?? string.Empty
            };

            BrokerCommandRequest BrokerCommandRequestObj = new BrokerCommandRequest()
            {
                Id = CommandId,
                Vendor = Vendor ?? string.Empty,
                ServerName = ServerName,
                Port = Port.GetValueOrDefault(),
                LicenseServerID = LicenseServerId,
                Name = BokerCommandId.GetEnumMemberValue(),
                Key = (int)BokerCommandId,
            };

            BrokerCommandRequestObj.addCommandData(CommandData);
            BrokerCommandRequestObj.RequestTime = DateTime.Now;
            BrokerCommandRequestObj.RequestTimeUtc = DateTime.Now.ToUniversalTime();
            // The same handler path is used as for generic commands, so tenant routing is
            // identical.
            await _brokerHubCommandHandler.HandleEventAsync(BrokerCommandRequestObj, TenantId, _producers);
        }

        /// <summary>
        /// Produces and sends a broker hub command.
        /// </summary>
        /// <param name="CommandId">The unique identifier for the command.</param>
        /// <param name="Data">The data for the command.</param>
        /// <param name="UserName">The username of the user who issued the command.</param>
        /// <param name="Workstation">The name of the workstation where the command was issued.</param>
        /// <param name="Display">The display name of the user in case of removal</param>
        /// <param name="Policy">The checkout policy for the command.</param>
        /// <param name="CRC">The CRC value for the command.</param>
        /// <param name="TenantId">The ID of the tenant associated with the command.</param>
        /// <param name="Vendor">(Optional) The vendor-specific information for the command. This parameter is optional since this is not important for most of the commands.</param>
        /// <param name="Port">(Optional) The port number for the command. This parameter is necessary in case LicenseServerId is not available</param>
        /// <param name="ServerName">(Optional) The server name for the command. This parameter is necessary alongside the port in case LicenseServerId is not available.</param>
        /// <param name="LicenseServerId">(Optional) The license server ID for the command.</param>
        public async Task ProduceRemoveLicenseCommand(string CommandId, string Data,
            string UserName, string Workstation, string Display, CheckoutPolicy Policy, string CRC,
            string TenantId, string? Vendor = null, int? Port = null, string? ServerName = null,
            int? LicenseServerId = null, string? CommandDataHost = null)
        {
            // This is the data-string form of RemoveLicense; the handle/feature form is
            // ProduceRemoveLicenseCommandWithHandleFeature.
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing RemoveLicense");

            // The target rules are the same as in ProduceCommand.
            if (LicenseServerId == null && Port == null && ServerName == null) throw new InvalidOperationException("Failed to produced the message as License Server Id ,Port & Server Name are not available. Please produced the mesage with License Server Id or combination of Port & Server Name");
            // The branch is taken whenever LicenseServerId has a value.
            if (LicenseServerId != null || LicenseServerId <= 0)
            {
                if (!string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(ServerName)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
                if (Port != null && Port > 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as {nameof(Port)} not required in case of License Server Id {LicenseServerId} is available. if License Server Id available, then not configure any {nameof(ServerName)} & {nameof(Port)}.");
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(ServerName))
                {
                    throw new InvalidOperationException($"Failed to produced the message as ServerName required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
                if (Port == null && Port <= 0)
                {
                    throw new InvalidOperationException($"Failed to produced the message as Port required in case of License Server Id is not available. if License Server Id not available, then configure with ServerName & Port combination.");
                }
            }

            // The command type is fixed to RemoveLicense whatever the data contains.
            var BokerCommandId = BrokerCommands.RemoveLicense;
            BrokerCommandData CommandData = new BrokerCommandData()
            {
                Workstation = Workstation,
                Display = Display,
                UserName = UserName,
                Data = Data,
                Crc = CRC,
                Policy = Policy,
                Host = CommandDataHost ?? string.Empty
            };

            BrokerCommandRequest BrokerCommandRequestObj = new BrokerCommandRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                ServerName = ServerName,
                Port = Port.GetValueOrDefault(),
                LicenseServerID = LicenseServerId,
                Name = BokerCommandId.GetEnumMemberValue(),
                Key = (int)BokerCommandId,
            };

            BrokerCommandRequestObj.addCommandData(CommandData);
            BrokerCommandRequestObj.RequestTime = DateTime.Now;
            BrokerCommandRequestObj.RequestTimeUtc = DateTime.Now.ToUniversalTime();
            await _brokerHubCommandHandler.HandleEventAsync(BrokerCommandRequestObj, TenantId, _producers);
        }



        /// <summary>
        /// Produces an EnableLacCommand and handles it asynchronously.
        /// </summary>
        /// <param name="CommandId">The ID of the command.</param>
        /// <param name="Servers">The list of servers.</param>
        /// <param name="Vendor">The vendor.</param>
        /// <param name="TenantId">The tenant ID.</param>
        /// <returns>An asynchronous task.</returns>
        public async Task ProduceEnableLacCommand(string CommandId, List<Server> Servers, string Vendor, string TenantId)
        {
            // LAC commands target a list of servers, so none of the single-server id, name or port
            // checks apply.
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing EnableLacRequest");

            // The server list is passed by reference and not checked, so an empty or null list is
            // sent as given.
            var brokerCommandRequest = new EnableLacRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                Servers = Servers
            };
            await _brokerHubCommandHandler.HandleEventAsync(brokerCommandRequest, TenantId, _producers);
        }

        /// <summary>
        /// Produces the "Stop Monitoring Lac" command for ysing the specified command ID, servers, vendor, and tenant ID.
        /// </summary>
        /// <param name="CommandId">The command ID.</param>
        /// <param name="Servers">The list of servers.</param>
        /// <param name="Vendor">The vendor.</param>
        /// <param name="TenantId">The tenant ID.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task ProduceStopMonitoringLacCommand(string CommandId, List<Server> Servers, string Vendor, string TenantId)
        {
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing StopMonitoringLacRequest");

            // The same shape as EnableLacRequest; only the request type tells the two commands
            // apart.
            var brokerCommandRequest = new StopMonitoringLacRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                Servers = Servers
            };
            await _brokerHubCommandHandler.HandleEventAsync(brokerCommandRequest, TenantId, _producers);
        }


        /// <summary>
        /// Produces a PublishLacAsset command for ysing the specified parameters.
        /// </summary>
        /// <param name="CommandId">The ID of the command.</param>
        /// <param name="Servers">The list of servers.</param>
        /// <param name="Vendor">The vendor.</param>
        /// <param name="LacText">The LAC text.</param>
        /// <param name="TenantId">The tenant ID.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task ProducePublishLacAssetCommand(string CommandId, List<Server> Servers, string Vendor, string LacText, string TenantId)
        {
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing PublishLacAssetRequest");

            // LacText is forwarded without inspection.
            var brokerCommandRequest = new PublishLacAssetRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                Servers = Servers,
                LacText = LacText
            };
            await _brokerHubCommandHandler.HandleEventAsync(brokerCommandRequest, TenantId, _producers);
        }

        /// <summary>
        /// Deploys a license file command for ysing the specified command ID, servers, vendor, and license upload type.
        /// </summary>
        /// <param name="CommandId">The command ID.</param>
        /// <param name="Servers">The list of servers.</param>
        /// <param name="Vendor">The vendor.</param>
        /// <param name="TenantId">The tenant ID.</param>
        /// <param name="LicenseData">The license data.</param>
        public async Task ProduceDeployLicenseFileCommand(string CommandId, List<Server> Servers, string Vendor, string LicenseData, string TenantId, LicenseFileUploadType LicenseUploadType = LicenseFileUploadType.ReRead)
        {
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing DeployLicenseFileRequest");
            var brokerCommandRequest = new DeployLicenseFileRequest()
            {
                Id = CommandId,
                Vendor = Vendor,
                Servers = Servers,
                LicenseData = LicenseData,
                LicenseUploadType = LicenseUploadType
            };
            await _brokerHubCommandHandler.HandleEventAsync(brokerCommandRequest, TenantId, _producers);
        }


        /// <summary>
        /// Method responsible for producing a new command to deploy LAC rules to the Broker Host.
        /// </summary>
        /// <param name="CommandId">Id of the command</param>
        /// <param name="Servers">List of server with their configuration</param>
        /// <param name="Vendor">Vendor name</param>
        /// <param name="Data">JSON string Data format that holds LAC rules</param>
        /// <param name="TenantId">BravaTia license tenant id</param>
        public async Task ProduceDeployLacRulesCommandCommand(string CommandId, List<Server> Servers, string Vendor, object Data, string TenantId)
        {
            _logger.LogInformation("BrokerHubCommandProducer | Start Producing DeployLacRulesCommand");

            // Data is an object, and its serialized form depends on the handler's serializer.
            var brokerCommandRequest = new DeployLacRulesCommand()
            {
                Id = CommandId,
                Vendor = Vendor,
                Servers = Servers,
                Data = Data
            };

            await _brokerHubCommandHandler.HandleEventAsync(brokerCommandRequest, TenantId, _producers);
        }

    }
}
