/*
 * Result of a broker execution; only Newtonsoft has a converter here, and Unknown (0) is the
 * default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BravaTia.BrokerClient.Models.Enums;

[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
public enum BrokerExecutionStatus
{
    Unknown,
    Success,
    Failed,
}
