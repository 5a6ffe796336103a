/*
 * Base alert payload with the broker id, message text and a source that defaults to Broker.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.Alert;

public class BaseAlert
{
    public string BrokerId { get; set; }

    public string Message { get; set; }  = string.Empty;

    public BrokerSource? Source { get; set; } = BrokerSource.Broker;
}
