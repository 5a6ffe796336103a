using System.ComponentModel;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

public static class EnumExtension
{
    /// <summary>
    /// The attribute of type T on the enum member, or null when the member or attribute is missing.
    /// </summary>
    public static T GetCustomAttribute<T>(this Enum enumValue) where T : Attribute
        => enumValue.GetType().GetField(enumValue.ToString())?.GetCustomAttribute<T>(false);

    /// <summary>
    /// Parses a member name, ignoring case; false when nothing matches.
    /// </summary>
    public static bool TryGetEnumBy<T>(this string value, out T result) where T : struct, Enum
        => Enum.TryParse(value, true, out result);

    /// <summary>
    /// The member's Description text, or its name when it has none.
    /// </summary>
    public static string GetDescriptionOrValue(this Enum enumValue)
        => enumValue.GetCustomAttribute<DescriptionAttribute>()?.Description ?? enumValue.ToString();
}
