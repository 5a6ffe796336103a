/*
 * The Newtonsoft.Json counterpart for BrokerOutPutFormat. CanConvert limits it to that one type.
 * Reading accepts only string tokens, parsed by name ignoring case (numeric text also parses), and
 * writing emits the member name.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using BravaTia.BrokerClient.Models.Enums;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;
public class BrokerOutPutFormatConverterNSJson : Newtonsoft.Json.JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(BrokerOutPutFormat);
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object? existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
        {
            var stringValue = reader.Value as string;
            if (Enum.TryParse(stringValue, true, out BrokerOutPutFormat result))
            {
                return result;
            }
        }
        // Any non-string token, including a JSON number or null, throws a serialization exception.
        throw new Newtonsoft.Json.JsonSerializationException($"Unable to convert {reader.Value} to BrokerOutPutFormat");
    }

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        // A null value writes nothing at all, not even a JSON null.
        if (value == null)
            return;

        writer.WriteValue(value.ToString());
    }
}
