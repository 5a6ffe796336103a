using System;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;

/// <summary>
/// Marks a plugin enum value as capable of token usage reporting.
/// When present, the plugin client's GetTokenUsage method will be called during usage report collection.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class TokenUsageCapableAttribute : Attribute
{
    /// <summary>
    /// Checks whether the specified plugin enum value has token usage capability.
    /// </summary>
    /// <param name="enumValue">The plugin enum value to check.</param>
    /// <returns>True if the plugin supports token usage reporting.</returns>
    public static bool IsTokenUsageCapable(Enum enumValue)
    {
        // A value that matches no declared member yields no field and counts as not capable.
        var fi = enumValue.GetType().GetField(enumValue.ToString());
        if (fi == null)
        {
            return false;
        }

        // inherit is false; presence alone marks capability, since the attribute carries no data.
        return fi.GetCustomAttributes(typeof(TokenUsageCapableAttribute), false).Length > 0;
    }
}
