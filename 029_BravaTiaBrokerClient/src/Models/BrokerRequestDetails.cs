/*
 * Carries one broker command (key, command line, output format, execution date, read interval)
 * with a loosely typed Data payload, and converts that payload between raw, JSON and XML forms.
 * GetDataFormat works out the payload's format from the first non-blank character of its string
 * form, then by trial parsing with Newtonsoft.Json and XElement. GetDataAuto and GetDataWithType
 * pick a representation from that result. The JSON helpers all go through GetDataAsJson, and the
 * XML helpers through GetDataAsXml. Nothing is cached, so every call parses Data again.
 */
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models;

public class BrokerRequestDetails
{
    public BrokerCommands CommandKey { get; set; } = BrokerCommands.Unknown;
    public string CommandLine { get; set; } = string.Empty;
    public string OutputFormat { get; set; } = "Raw";
    private DateTime _executionLocalDate;
    public DateTime ExecutionLocalDate {
        get => _executionLocalDate;
        // Only the Kind tag is reset to Unspecified; the clock value is not converted, so 10:00
        // UTC is stored as 10:00 with no zone.
        set => _executionLocalDate = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
    }
    public object? Data { get; set; } = null;
    public int? ReadInterval { get; set; }

    public object? GetDataAuto() {
        if (Data == null)
            return null;

        var format = GetDataFormat();
        // A JSON payload comes back as a parsed Newtonsoft object, or null if parsing fails. Xml
        // and plain text return Data unchanged, and Empty yields "" when Data's string form is
        // empty.
        return format switch
        {
            DataFormat.Json => GetDataAsJsonDynamic(),
            DataFormat.Xml => Data,
            DataFormat.PlainText => Data,
            DataFormat.Unknown => null,
            DataFormat.Empty => string.Empty,
            _ => Data,
        };
    }

    public (object? Data, Type Type) GetDataWithType() {
        if (Data == null)
            return (null, typeof(object));

        var format = GetDataFormat();
        // Makes the same choice as GetDataAuto but pairs the value with a type: object for parsed
        // JSON, string for every other branch.
        return format switch
        {
            DataFormat.Json => (GetDataAsJsonDynamic(), typeof(object)),
            DataFormat.Xml => (Data, typeof(string)),
            DataFormat.Unknown => (null, typeof(string)),
            DataFormat.Empty => ((object)string.Empty, typeof(string)),
            DataFormat.PlainText => (Data, typeof(string)),
            _ => (Data, typeof(string)),
        };
    }

    public string GetDataAsJson() {
        if (Data == null)
            return string.Empty;

        // A string that parses as JSON (including "123" or "true") is returned unchanged.
        // Otherwise it is encoded as a JSON string literal, so hello becomes "hello" with quotes.
        if (Data is string jsonString) {
            // Check if string is already valid JSON
            try {
                JsonConvert.DeserializeObject(jsonString);
                return jsonString; // Already valid JSON
            } catch {
                return JsonConvert.SerializeObject(jsonString); // Not JSON, serialize as string
            }
        }

        // Any non-string object is serialized with Newtonsoft's default settings.
        return JsonConvert.SerializeObject(Data);
    }

    public T? GetDataAsJsonObject<T>() {
        if (Data == null)
            return default;

        // If Data is already a T, no round trip happens. Otherwise the JSON text is deserialized
        // into T, and exceptions from that step reach the caller.
        if (Data is T typedData)
            return typedData;

        var jsonString = GetDataAsJson();
        return JsonConvert.DeserializeObject<T>(jsonString);
    }

    public string GetDataAsXml() {
        if (Data == null)
            return string.Empty;

        // A string payload is returned exactly as given.
        if (Data is string xmlString) {
            // Check if string is already valid XML
            try {
                System.Xml.Linq.XElement.Parse(xmlString);
                return xmlString; // Already valid XML
            } catch {
                return xmlString; // Return as-is if not valid XML
            }
        }

        // XmlSerializer can only handle public types with a parameterless constructor; when
        // construction or serialization throws, the payload's ToString text is used instead.
        try {
            var serializer = new XmlSerializer(Data.GetType());
            using var stringWriter = new StringWriter();
            serializer.Serialize(stringWriter, Data);
            return stringWriter.ToString();
        } catch {
            return Data.ToString() ?? string.Empty;
        }
    }

    public T? GetDataAsXmlObject<T>() {
        if (Data == null)
            return default;

        if (Data is T typedData)
            return typedData;

        // Deserialize throws InvalidOperationException when the text does not fit T, and that
        // exception is not caught here.
        var xmlString = GetDataAsXml();
        var serializer = new XmlSerializer(typeof(T));
        using var stringReader = new StringReader(xmlString);
        return (T?)serializer.Deserialize(stringReader);
    }

    public string GetDataAsString() {
        // If ToString returns null, the result is an empty string.
        return Data switch
        {
            null => string.Empty,
            string str => str,
            _ => Data.ToString() ?? string.Empty
        };
    }

    /// <summary>
    /// Unknown means only that Data is null, and Empty means its string form is "". After a '{' or
    /// '[' JSON is tried before XML; after a '&lt;' XML is tried before JSON. Text that fails both
    /// parsers, or starts with any other character, is PlainText. For example "[1,2" gives
    /// PlainText, "&lt;a/&gt;" gives Xml, and "  42" gives PlainText without any parse.
    /// </summary>
    public DataFormat GetDataFormat() {
        if (Data == null)
            return DataFormat.Unknown;

        var dataString = GetDataAsString();
        if (string.IsNullOrEmpty(dataString))
            return DataFormat.Empty;

        if (dataString.TrimStart().StartsWith("{") || dataString.TrimStart().StartsWith("[")) {
            try {
                JsonConvert.DeserializeObject(dataString);
                return DataFormat.Json;
            } catch {
                // Try XML parsing as fallback
                try {
                    System.Xml.Linq.XElement.Parse(dataString);
                    return DataFormat.Xml;
                } catch {
                    return DataFormat.PlainText;
                }
            }
        }

        if (dataString.TrimStart().StartsWith("<")) {
            try {
                System.Xml.Linq.XElement.Parse(dataString);
                return DataFormat.Xml;
            } catch {
                // Try JSON parsing as fallback
                try {
                    JsonConvert.DeserializeObject(dataString);
                    return DataFormat.Json;
                } catch {
                    return DataFormat.PlainText;
                }
            }
        }

        return DataFormat.PlainText;
    }

    /// <summary>
    /// A parse failure yields null instead of an exception, the same result as a null Data.
    /// </summary>
    private object? GetDataAsJsonDynamic() {
        if (Data == null)
            return null;

        try {
            var jsonString = GetDataAsJson();
            return JsonConvert.DeserializeObject(jsonString);
        } catch {
            return null;
        }
    }


    /// <summary>
    /// Returns null both when Data is null and when GetDataAsXml's text is not XML, for example a
    /// ToString fallback.
    /// </summary>
    private System.Xml.Linq.XElement? GetDataAsXmlDynamic() {
        if (Data == null)
            return null;

        try {
            var xmlString = GetDataAsXml();
            return System.Xml.Linq.XElement.Parse(xmlString);
        } catch {
            return null;
        }
    }

    /// <summary>
    /// ExecutionLocalDate is not included, and Data is printed through its own ToString.
    /// </summary>
    public override string ToString() =>
        $"CommandKey={CommandKey}, CommandLine={CommandLine}, OutputFormat={OutputFormat}, ReadInterval={ReadInterval}, Data={Data}";
}
