/*
 * Two broker actions that JSON serializes by name, as "Delete" and "Check", not as numbers.
 */
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum BrokerActionOption
{
    Delete,
    Check
}
