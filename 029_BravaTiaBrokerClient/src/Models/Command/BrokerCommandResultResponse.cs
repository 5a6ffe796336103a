/*
 * Result of running a broker command: the command request plus a message and a status string.
 */
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.BrokerAssetEvents;

namespace BravaTia.BrokerClient.Models.Command;

public class BrokerCommandResultResponse
{
    public BrokerCommandRequest Command { get; set; } = null;
    
    public string Message { get; set; }
 
    public string Status { get; set; }
}
