/*
 * Two System.Text.Json converters for any enum type; both match JSON strings to member names
 * without regard to case. UpperCaseEnumConverter reads text such as ACTIVE and writes the member
 * name fully upper-cased. UpperCaseToUnderscoreCaseEnumConverter also ignores underscores when
 * reading and writes lower-case snake case. CanConvert makes each apply to every enum type it is
 * registered for.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace BravaTia.BrokerClient.Helpers.JsonSerializerConvertors;

/// <summary>
///     Converter for values that are in UPPER_CASE and in the enum are defined in PASCAL_CASE.
/// </summary>
public class UpperCaseEnumConverter : JsonConverter<object?>
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert.IsEnum;
    }

    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Only string tokens are accepted, so a JSON number for an enum throws instead of being
        // parsed.
        if (reader.TokenType != JsonTokenType.String)
        {
            throw new JsonException($"Unexpected token type: {reader.TokenType}");
        }

        var tokenValue = reader.GetString();

        if(tokenValue == null)
            return null;

        var pascalCase = tokenValue.ToUpper();

        // Enum.Parse throws ArgumentException for text that names no member. It also accepts
        // numeric text such as "2".
        return Enum.Parse(typeToConvert, pascalCase, true);
    }

    public override void Write(Utf8JsonWriter writer, object? value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            return;
        }

        var enumString = value.ToString()!;
        // The result is the member name upper-cased, e.g. Active becomes ACTIVE.
        var upperCaseString = string.Concat(enumString.Select((x, i) => i > 0 ? x.ToString() : x.ToString())).ToUpper();

        writer.WriteStringValue(upperCaseString);
    }
}

/// <summary>
///     Converter for values that are in UPPER_CASE_WITH_UNDERSCORE and in the enum are defined in PASCAL_CASE.
/// </summary>
public class UpperCaseToUnderscoreCaseEnumConverter : JsonConverter<object?>
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert.IsEnum;
    }

    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.String)
        {
            throw new JsonException($"Unexpected token type: {reader.TokenType}");
        }

        var tokenValue = reader.GetString();

        if(tokenValue == null)
            return null;

        // Removing underscores turns FOO_BAR into FOOBAR, which the case-insensitive parse matches
        // to a member named FooBar.
        var pascalCase = tokenValue.Replace("_", "").ToUpper();

        return Enum.Parse(typeToConvert, pascalCase, true);
    }

    public override void Write(Utf8JsonWriter writer, object? value, JsonSerializerOptions options)
    {
        if (value == null)
            return;

        var pascalCaseString = value.ToString()!;
        // Each upper-case letter after the first gets an underscore before it, and then everything
        // is lower-cased, so FooBar becomes foo_bar. Consecutive capitals are split apart: AbcID
        // becomes abc_i_d, which still reads back because the underscores are dropped.
        var upperCaseWithUnderscoreString =
            string.Concat(
                    pascalCaseString.Select((x, i) => i > 0 && char.IsUpper(x) ? "_" + x : x.ToString()))
                .ToLower();

        writer.WriteStringValue(upperCaseWithUnderscoreString);
    }
}
