/*
 * Lists the outcomes of a broker command; Newtonsoft writes the names as text, while
 * System.Text.Json uses its own upper-case converter.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
using BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;

namespace BravaTia.BrokerClient.Models.Enums;

[Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
[JsonConverter(typeof(UpperCaseEnumConverter))]
public enum BrokerCommandResultStatus
{
    OK,
    ERROR,
    PENDING,
    SUCCESS,
    /// <summary>
    /// Error and Success are aliases with the same values as ERROR (1) and SUCCESS (3), so they
    /// compare equal and cannot be told apart once parsed.
    /// </summary>
    Error = ERROR,
    Success = SUCCESS
}
