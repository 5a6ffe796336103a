/*
 * Outcome of a receiver connection check. Each alias maps onto Ok or Failed.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Enums;

public enum BrokerhubreceiverConnectionStatus
{
    Ok,
    Failed,
    Unknown,
    Disabled,
    Success = Ok,
    SUCCESS = Ok,
    Failure = Failed,
    ConnectionFailed = Failed,
    NOT_FOUND = Failed
}
