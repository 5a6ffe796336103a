/*
 * A System.Text.Json converter for BrokerOutPutFormat. It writes the member name and reads it back
 * from a JSON string, matching names without regard to case.
 */
using BravaTia.BrokerClient.Models.Enums;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;
public class BrokerOutPutFormatConverter : JsonConverter<BrokerOutPutFormat>
{
    public override BrokerOutPutFormat Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
        {
            var stringValue = reader.GetString();
            if (Enum.TryParse(stringValue, true, out BrokerOutPutFormat result))
            {
                return result;
            }
        }
        // Non-string tokens and strings that match no member both end here. Enum.TryParse also
        // accepts numeric text such as "1", which does not reach this line.
        throw new JsonException($"Unable to convert {reader.GetString()} to BrokerOutPutFormat");
    }

    public override void Write(Utf8JsonWriter writer, BrokerOutPutFormat value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
