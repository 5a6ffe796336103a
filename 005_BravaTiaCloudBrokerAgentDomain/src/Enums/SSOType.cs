/*
 * Single sign-on provider kinds, serialized to JSON by member name.
 */
using System.Text.Json.Serialization;

namespace BravaTia.CloudBrokerAgent.Domain.Enums;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum SSOType
{
    None,
    Azure,
    Okta,
    ADFS,
    OneLogin,
    PingOne, 
    PingFederate,
    Google,
    Idp,
    CyberArk

}
