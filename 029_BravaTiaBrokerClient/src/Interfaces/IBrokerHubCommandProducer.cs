/*
 * Contract for publishing broker commands for a tenant, each call identified by a command id the
 * caller supplies. ProduceCommand takes any BrokerCommands value plus user, workstation, display,
 * checkout policy and CRC details. The other methods cover license removal and LAC or license file
 * operations, which target a list of servers and a vendor.
 */
using Confluent.Kafka;
using BravaTia.BrokerClient.Models.Command;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;
using BravaTia.Shared.Public.Enums;

namespace BravaTia.BrokerClient.Interfaces
{
	public interface IBrokerHubCommandProducer
	{
        /// <summary>
        /// Vendor, port, server name, license server id and command data host are optional and
        /// default to null.
        /// </summary>
        Task ProduceCommand(
			string CommandId,
            BrokerCommands BokerCommandId,
            string Data,
            string UserName,
            string Workstation,
            string Display,
            CheckoutPolicy Policy,
            string CRC,
            
            string TenantId,
            string? Vendor = null,
            int? Port = null,
            string? ServerName = null,
            int? LicenseServerId = null,
            string? CommandDataHost = null);

        Task ProduceRemoveLicenseCommand(
        string CommandId,
        string Data,
        string UserName,
        string Workstation,
        string Display,
        CheckoutPolicy Policy,
        string CRC,
        
        string TenantId,
        string? Vendor = null,
        int? Port = null,
        string? ServerName = null,
        int? LicenseServerId = null,
        string? CommandDataHost = null);

        /// <summary>
        /// Unlike ProduceRemoveLicenseCommand, this variant identifies the license by handle and
        /// feature. Workstation and policy are optional here, with policy defaulting to 0.
        /// </summary>
        Task ProduceRemoveLicenseCommandWithHandleFeature(
            string CommandId,
            string TenantId,
            string Handle,
            string Feature,
            string UserName,
            string? Workstation = null,
            CheckoutPolicy Policy = 0,
            string? Vendor = null,
            int? Port = null,
            string? ServerName = null,
            int? LicenseServerId = null,
            string? CommandDataHost = null);

        Task ProduceEnableLacCommand(string CommandId, List<Server>Servers, string Vendor, string TenantId);

        /// <summary>
        /// Data is dynamic, so its shape is not checked at compile time.
        /// </summary>
        Task ProduceDeployLacRulesCommandCommand(string CommandId, List<Server>Servers,  string Vendor, dynamic Data, string TenantId);

        Task ProduceStopMonitoringLacCommand(string CommandId, List<Server>Servers, string Vendor, string TenantId);
        Task ProducePublishLacAssetCommand(string CommandId, List<Server>Servers, string Vendor, string LacText, string TenantId);

        /// <summary>
        /// The upload type defaults to LicenseFileUploadType.ReRead when the caller omits it.
        /// </summary>
        Task ProduceDeployLicenseFileCommand(
            string CommandId,
            List<Server> Servers,
            string Vendor,
            string LicenseData,
            string TenantId,
            LicenseFileUploadType LicenseUploadType = LicenseFileUploadType.ReRead);

    }
}
