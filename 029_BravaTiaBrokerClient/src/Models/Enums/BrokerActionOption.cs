/*
 * Names the two broker actions; both JSON libraries write them as text, "Delete" or "Check", not
 * as numbers.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace BravaTia.BrokerClient.Models.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
public enum BrokerActionOption
{
    Delete,
    Check
}
