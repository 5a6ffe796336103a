/*
 * A System.Text.Json converter for BrokerSource. It writes the member name and reads a JSON string
 * by case-insensitive name, or by numeric text, which Enum.TryParse accepts.
 */
using BravaTia.BrokerClient.Models.Enums;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;
public class BrokerSourceFormatConverter : JsonConverter<BrokerSource>
{
    public override BrokerSource Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
        {
            var stringValue = reader.GetString();
            if (Enum.TryParse(stringValue, true, out BrokerSource result))
            {
                return result;
            }
        }
        // Non-string tokens and unknown names both throw a JsonException.
        throw new JsonException($"Unable to convert {reader.GetString()} to BrokerOutPutFormat");
    }

    public override void Write(Utf8JsonWriter writer, BrokerSource value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
