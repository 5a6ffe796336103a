/*
 * How often a plugin runs, serialized to JSON by name.
 */
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SampleRate
{
    Hourly,
    Daily,
    FiveMinutes
}
