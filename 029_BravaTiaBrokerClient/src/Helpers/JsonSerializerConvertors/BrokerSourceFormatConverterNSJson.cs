/*
 * A Newtonsoft.Json converter for BrokerSource that uses each member's Description attribute text.
 * Writing emits the description, or the member name when there is none. Reading accepts either
 * that text or the member name, ignoring case. GetEnumDescription is the lookup both directions
 * share.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using System.Text.Json;
using BravaTia.BrokerClient.Models.Enums;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;
public class BrokerSourceFormatConverterNSJson : Newtonsoft.Json.JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(BrokerSource);
    }

    public override object? ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object? existingValue, Newtonsoft.Json.JsonSerializer serializer)
    {
        string? value = reader.Value.ToString();

        // Members are tried in the order Enum.GetValues returns them, by ascending value, and the
        // first match wins. If one member's description equals another member's name, the
        // lower-valued member is returned.
        foreach (BrokerSource enumValue in Enum.GetValues(typeof(BrokerSource)))
        {
            string description = GetEnumDescription(enumValue);
            if (string.Equals(description, value, StringComparison.OrdinalIgnoreCase) || string.Equals(enumValue.ToString()
                , value, StringComparison.OrdinalIgnoreCase))
            {
                return enumValue;
            }
        }

        // Si no se encuentra ninguna coincidencia, lanzar una excepción.
        throw new JsonSerializationException($"Unable to convert '{value}' to {objectType}");

    }

    public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object? value, Newtonsoft.Json.JsonSerializer serializer)
    {
        BrokerSource enumValue = (BrokerSource)value;
        string description = GetEnumDescription(enumValue);
        writer.WriteValue(description);
    }
    private string GetEnumDescription(Enum value)
    {
        FieldInfo field = value.GetType().GetField(value.ToString());
        var attribute = (System.ComponentModel.DescriptionAttribute[])field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        // Falling back to the name means members without a Description still write and read back
        // as the same value.
        return attribute.Length > 0 ? attribute[0].Description : value.ToString();
    }
}
