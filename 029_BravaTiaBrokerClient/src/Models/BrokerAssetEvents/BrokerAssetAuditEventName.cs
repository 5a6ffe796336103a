/*
 * Holds the fixed text labels for port audit events; as const strings, their values are copied
 * into any code that uses them at compile time.
 */
namespace BravaTia.BrokerClient.Models.BrokerAssetEvents;

public static class BrokerAssetAuditEventName
{
    public const string PortAdded = "Port added";
    public const string PortEnabled = "Port enabled";
    public const string PortDisabled = "Port disabled";
    public const string PortDeleted = "Port deleted";
    public const string PortSync = "Port sync";
}
