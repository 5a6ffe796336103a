/*
 * Types the payloads of broker messages; both JSON libraries write the member name, while the
 * fixed numbers keep each value stable.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace BravaTia.BrokerClient.Models.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
public enum BrokerMessageObjectType
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 has no name and shows up as the plain number 0
    /// if it is written out.
    /// </summary>
    BrokerKeepAliveRequest = 1,
    BrokerCompositeMessage = 2,
    BrokerCommandResultRequest = 3,
    SaveBrokerCommandDto = 4,
    BrokerConfigurationRequest = 5,
    BrokerLicenseFilesRequest = 6,
    BrokerOptionFilesRequest = 7,
    FormFile = 8,
    BrokerExternalCommandRequest = 9,
    BrokerAssetCreated = 10,
    BrokerAssetModified = 11,
    BrokerAssetDeleted = 12,
    BrokerConnectionIps = 13,
    LACMessage = 14,
    BrokerAssetSync = 15,
    BrokerConnectionMonitoringRequest = 16,
    CloudBrokerAgentCompositeMessage = 17,
    CloudBrokerAgentConfigurationRequest = 18,
    CloudBrokerAgentCommandResponse = 19,
    CloudBrokerAgentLACMessage = 20,
    BrokerUsageReportMessage = 21,
    CloudBrokerAgentAlertMessage = 22,
    SAASAgentAlert = 23,
    AIProxyConfigurationRequest = 24,
    /// <summary>
    /// A new member should take the next free number, 26, so that the stored and sent values of
    /// existing members keep their meaning.
    /// </summary>
    AIProxyUsageBatchRequest = 25
}
