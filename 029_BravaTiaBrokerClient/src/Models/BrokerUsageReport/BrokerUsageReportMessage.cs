/*
 * Carries a broker usage report whose Data can be any object or string, and offers accessors that
 * read it as JSON, XML or text. GetDataFormat classifies the payload by its text form, first by
 * its leading character and then by trial parses. GetDataAuto and GetDataWithType choose their
 * result from that format. The JSON and XML accessors return a string payload as is where possible
 * and otherwise serialise the object, and the typed variants deserialise that text into T. Parse
 * failures are caught and turned into fallbacks, except in GetDataAsJsonObject and
 * GetDataAsXmlObject.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Linq;
using System.Xml.Serialization;
using BravaTia.BrokerClient.Models.BrokerUsageReport;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.BrokerUsageReport;

public class BrokerUsageReportMessage : BaseBrokerRequest
{
    public BrokerServerInfo ServerInfo { get; set; } = new();

    public string MachineName { get; set; }

    public BrokerExecutionStatus? ExecutionStatus { get; set; }

    /// <summary>
    /// The stored data in the broker can be of any of this types:
    /// json string, json object, xml string, xml object,
    /// any plain text (basically it doesn't matter).
    /// All listed ones can be set directly as a value and this
    /// will work.On the recieving end of this server one should stick to
    /// one of the methods below.It is worth noting that .NET supports
    /// serialization for any object type with the aforementioned attribute
    /// 'RootAttribute'.
    /// </summary>
    public object Data { get; set; } = null;

    public override string ToString() => JsonConvert.SerializeObject(this);

    /// <summary>
    /// Parsed JSON comes back as a Newtonsoft token, XML and plain text as the raw Data, and Empty
    /// as an empty string. Example: Data "{\"a\":1}" is classed as Json, passes through
    /// GetDataAsJson unchanged and is returned as a JObject.
    /// </summary>
    public object GetDataAuto()
    {
        if (Data == null)
            return null;

        var dataFormat = GetDataFormat();

        switch (dataFormat)
        {
            case DataFormat.Json:
                return GetDataAsJsonDynamic();
            case DataFormat.Xml:
                return Data;
            case DataFormat.PlainText:
                return Data;
            case DataFormat.Unknown:
                return null;
            case DataFormat.Empty:
                return string.Empty;

            default:
                return Data;
        }
    }
    /// <summary>
    /// Uses the same dispatch as GetDataAuto but pairs the value with a type tag: object for parsed
    /// JSON, string for every other format. Null Data gives (null, typeof(object)).
    /// </summary>
    public (object Data, Type OriginalType) GetDataWithType()
    {
        if (Data == null)
            return (null, typeof(object));

        var dataFormat = GetDataFormat();

        switch (dataFormat)
        {
            case DataFormat.Json:
                // Return parsed JSON object
                var jsonObj = GetDataAsJsonDynamic();
                return (jsonObj, typeof(object));
                
            case DataFormat.Xml:
                return (Data, typeof(string));
                
            case DataFormat.Unknown:
                // Return null with appropriate type
                return (null, typeof(string));
                
            case DataFormat.Empty:
                // Return empty string with string type
                return (string.Empty, typeof(string));
                
            case DataFormat.PlainText:
                return (Data, typeof(string));
                
            default:
                return (Data, typeof(string));
        }
    }
    
    /// <summary>
    /// A string Newtonsoft can parse, such as "[1,2]" or "123", is returned unchanged. Any other
    /// string is serialised as a JSON string literal, so hello becomes "hello" with quotes.
    /// Non-string objects are serialised whole.
    /// </summary>
    public string GetDataAsJson()
    {
        if (Data == null)
            return string.Empty;

        var dataString = Data as string;
        if (dataString != null)
        {
            try
            {
                // This parse only tests validity; its result is discarded.
                JsonConvert.DeserializeObject(dataString);
                return dataString;
            }
            catch
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(dataString);
            }
        }

        return JsonConvert.SerializeObject(Data);
    }

    /// <summary>
    /// Returns Data itself when it already is a T. Otherwise it deserialises the GetDataAsJson text
    /// into T, and errors from that call are not caught here.
    /// </summary>
    public T GetDataAsJsonObject<T>()
    {
        if (Data == null)
            return default(T);

        if (Data is T t)
            return t;

        var dataStr = GetDataAsJson();
        return JsonConvert.DeserializeObject<T>(dataStr);
    }

    /// <summary>
    /// String payloads come back unchanged whether or not they parse as XML. Other objects are
    /// serialised with XmlSerializer for their runtime type.
    /// </summary>
    public string GetDataAsXml()
    {
        if (Data == null)
            return string.Empty;

        var dataString = Data as string;
        if (dataString != null)
        {
            try
            {
                XElement.Parse(dataString);
                return dataString;
            }
            catch
            {
                return dataString;
            }
        }

        try
        {
            // XmlSerializer throws for types it can't handle, such as ones without a public
            // parameterless constructor; those land in the catch and fall back to ToString.
            XmlSerializer serializer = new XmlSerializer(Data.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, Data);
                return writer.ToString();
            }
        }
        catch
        {
            return Data.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// Returns Data when it already is a T. Otherwise it deserialises the GetDataAsXml text with an
    /// XmlSerializer for T, and text that doesn't fit T throws InvalidOperationException out of
    /// this method.
    /// </summary>
    public T GetDataAsXmlObject<T>()
    {
        if (Data == null)
            return default(T);

        if (Data is T t)
            return t;

        var dataStr = GetDataAsXml();
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader reader = new StringReader(dataStr))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    /// <summary>
    /// Never returns null: null Data gives an empty string and non-strings give their ToString
    /// text.
    /// </summary>
    public string GetDataAsString()
    {
        if (Data is string str)
            return str;

        return Data?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Only null Data gives Unknown, and only an empty text form gives Empty. Text whose first
    /// non-blank character is { or [ is tried as JSON, then XML; text starting with &lt; is tried
    /// as XML, then JSON; a failure of both gives PlainText. Anything else is PlainText with no
    /// parse, so "42" or " " count as PlainText. Non-string objects are judged by ToString, so a
    /// JObject, whose ToString is JSON text, is classed as Json.
    /// </summary>
    public DataFormat GetDataFormat()
    {
        if (Data == null)
            return DataFormat.Unknown;

        string dataStr = GetDataAsString();

        if (string.IsNullOrEmpty(dataStr))
            return DataFormat.Empty;

        if (dataStr.TrimStart().StartsWith("{") || dataStr.TrimStart().StartsWith("["))
        {
            try
            {
                JsonConvert.DeserializeObject(dataStr);
                return DataFormat.Json;
            }
            catch
            {
                try
                {
                    // even if the string is not json we want to make sure it is not xml
                    XElement.Parse(dataStr);
                    return DataFormat.Xml;
                }
                catch
                {
                    return DataFormat.PlainText;
                }
            }
        }

        if (dataStr.TrimStart().StartsWith("<"))
        {
            try
            {
                XElement.Parse(dataStr);
                return DataFormat.Xml;
            }
            catch
            {
                try
                {
                    // even if the string is not xml we want to make sure it is not json
                    JsonConvert.DeserializeObject((dataStr));
                    return DataFormat.Json;
                }
                catch
                {
                    return DataFormat.PlainText;
                }
            }
        }

        return DataFormat.PlainText;
    }

    /// <summary>
    /// Parses the GetDataAsJson text into a Newtonsoft token, returning null instead of throwing.
    /// </summary>
    private object GetDataAsJsonDynamic()
    {
        if (Data == null)
            return null;

        try
        {
            string jsonStr = GetDataAsJson();
            return JsonConvert.DeserializeObject(jsonStr);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Parses the GetDataAsXml text into an XElement, returning null when it isn't well-formed, as
    /// with plain-text strings that GetDataAsXml passes through unchanged.
    /// </summary>
    private XElement GetDataAsXmlDynamic()
    {
        if (Data == null)
            return null;

        try
        {
            string xmlStr = GetDataAsXml();
            return XElement.Parse(xmlStr);
        }
        catch
        {
            return null;
        }
    }
}
