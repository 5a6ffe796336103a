/*
 * Format of a data payload; Null aliases Unknown, so both are the default 0.
 */
namespace BravaTia.BrokerClient.Models.Enums;

public enum DataFormat
{
    Unknown,
    Empty,
    Json,
    Xml,
    PlainText,
    Null = Unknown
}
