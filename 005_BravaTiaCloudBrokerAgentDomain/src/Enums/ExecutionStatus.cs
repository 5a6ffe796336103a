/*
 * Progress of an item being sent and processed, written to JSON by name. Aliases share numbers, so
 * Pending compares equal to New.
 */
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ExecutionStatus
{
    New,
    OnProcess,
    SendError,
    SendSucess,
    Succeeded,
    Failed,
    Pending = New,
    Processing = OnProcess,
    InProgress = OnProcess,
    Sent = SendSucess,
    Completed = Succeeded,
    Success = Succeeded
}
