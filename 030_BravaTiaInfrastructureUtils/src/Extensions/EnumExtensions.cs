/*
 * Returns an enum value's DescriptionAttribute text, or its ToString name when there is none.
 */
using System.ComponentModel;
using System.Reflection;

namespace BravaTia.Infrastructure.Utils.Extensions;

public static class EnumExtensions
{
    public static string GetDescription(this Enum value)
    {
        var fieldInfo = value.GetType().GetField(value.ToString());

        // Values with no matching field, such as flag combinations or undefined numbers, fall back
        // to ToString.
        if (fieldInfo is null)
        {
            return value.ToString();
        }

        var attribute = fieldInfo.GetCustomAttribute<DescriptionAttribute>();

        if (string.IsNullOrEmpty(attribute?.Description))
        {
            return value.ToString();
        }

        return attribute.Description;
    }
}
