/*
 * Holds the same composite payload fields as BrokerCompositeMessage: server info, execution
 * status, license output, log data, date pattern and port status. It sits on the cloud broker
 * agent header instead, so it also carries a message id, offline flag and UTC time. ToString gives
 * Newtonsoft JSON.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.BrokerComposite;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.BrokerComposite;

public class CloudBrokerAgentCompositeMessage : BaseCloudBrokerAgentRequest
{
    public BrokerServerInfo ServerInfo { get; set; } = new();

    public string MachineName { get; set; }

    public BrokerExecutionStatus? ExecutionStatus { get; set; }
    
    public string StatusDescription { get; set; }

    public BrokerRequestDetails? LicenseOutput { get; set; } = null;

    public BrokerLogData? LogData { get; set; } = new();
    
    public string LocalDateTimePattern { get; set; }
    
    public string PortStatusData { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
}
