/*
 * Names where a broker message came from; every Description equals its member name, so
 * Description-based and name-based text agree.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;

namespace BravaTia.BrokerClient.Models.Enums;

[Newtonsoft.Json.JsonConverter(typeof(BrokerSourceFormatConverterNSJson))]
[JsonConverter(typeof(BrokerSourceFormatConverter))]
public enum BrokerSource
{
    [Description("Broker")]
    Broker,

    [Description("CloudBrokerService")]
    CloudBrokerService,

    [Description("CloudBrokerAgent")]
    CloudBrokerAgent,

    [Description("AIProxy")]
    AIProxy,

    [Description("Saas")]
    Saas,

    [Description("DockerAgent")]
    DockerAgent,

    /// <summary>
    /// Values run from Broker at 0 to Agent at 6, in declaration order.
    /// </summary>
    [Description("Agent")]
    Agent

}
