/*
 * Synchronization state of a credential scan, serialized by name. Aliases share a number with
 * Error, Up or Pending, so they compare equal.
 */
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SyncStatus
{
    Unknown = 0,
    Error,
    Up,
    Disabled,
    DisabledAccount,
    Exception = Error,
    DefaultExceptionScan,
    NotMonitored,
    Pending,
    Processing = Pending,
    Success = Up,
    Ok = Up,
    Succeeded = Up,
    Sync = Up
}
