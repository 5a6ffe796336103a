/*
 * Wraps an alert of any type T with an action-type string, on top of the common cloud broker agent
 * request fields.
 */
using BravaTia.BrokerClient.Models.CloudBrokerAgent;

namespace BravaTia.BrokerClient.Models.Alert;

public class CloudBrokerAgentAlertMessage<T> : BaseCloudBrokerAgentRequest
{
    public string AlertActionType { get; set; } = null;

    public T Alert { get; set; } = default;
}
