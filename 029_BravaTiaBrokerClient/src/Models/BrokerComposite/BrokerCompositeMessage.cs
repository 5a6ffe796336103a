/*
 * Models a composite broker message: server info, execution status, optional license output, and
 * log data grouped into log parts, each holding timestamped data parts. ToString gives its
 * Newtonsoft JSON form. BrokerLogDataPart stamps each timestamp it receives with Unspecified kind,
 * so every stored value has that kind whatever the deserializer produced.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.BrokerComposite;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.BrokerComposite;

public class BrokerCompositeMessage : BaseBrokerRequest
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

public class BrokerLogData
{
    public IList<BrokerLogPart> LogsParts { get; set; } = new List<BrokerLogPart>();

    public int ZeroSessionIndication { get; set; } = 0;
}

public class BrokerLogPart
{
    public string LogType { get; set; } = null;

    public string Vendor { get; set; } = null;

    public IList<BrokerLogDataPart> DataParts { get; set; } = new List<BrokerLogDataPart>();
}

public class BrokerLogDataPart
{
    private DateTime? _serverDateLocal;

    public DateTime? ServerDateLocal
    {
        get => _serverDateLocal;
        // A null assignment is ignored, so once a time is set it can't be cleared back to null
        // through this property.
        set
        {
            if (value != null) // BrokerClient JSON is always of kind unspecified
                _serverDateLocal = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
        }
    }
        
    public string Data { get; set; }
}
