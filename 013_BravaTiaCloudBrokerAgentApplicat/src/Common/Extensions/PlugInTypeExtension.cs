/*
 * Resolves a PluginType enum value from a plugin name. It scans every enum value and compares the
 * name in its PluginOptionAttribute, ignoring letter case. The Try form reports failure through
 * its return value; the other form throws.
 */
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;


namespace BravaTia.CloudBrokerAgent.Application.Common.Extensions;

public static class PlugInTypeExtension
{
    public static bool TryGetPluginTypeFromName(string pluginName, out PluginType result)
    {
        // Setting result to the default PluginType first gives it a value on every false return.
        result = default;
        
        if (string.IsNullOrEmpty(pluginName))
            return false;

        foreach (var type in Enum.GetValues(typeof(PluginType)).Cast<PluginType>())
        {
            var pluginAttribute = type.GetCustomAttribute<PluginOptionAttribute>();

            // Values without the attribute or without a name are skipped. The first match in enum
            // order wins, and a name that differs only in letter case still matches.
            if (pluginAttribute?.PluginName?.Equals(pluginName, StringComparison.OrdinalIgnoreCase) ?? false)
            {
                result = type;
                return true;
            }
        }

        return false; 
    }

    public static PluginType GetPluginTypeFromName(string pluginName)
    {
        // Both null and empty names throw ArgumentNullException here, while the Try form returns
        // false for them.
        if (string.IsNullOrEmpty(pluginName))
            throw new ArgumentNullException(nameof(pluginName));

        foreach (var type in Enum.GetValues(typeof(PluginType)).Cast<PluginType>())
        {
            var pluginAttribute = type.GetCustomAttribute<PluginOptionAttribute>();

            if (pluginAttribute?.PluginName?.Equals(pluginName, StringComparison.OrdinalIgnoreCase) ?? false)
            {
                return type;
            }
        }

        throw new ArgumentException($"No plugin type found with name: {pluginName}", nameof(pluginName));
    }
}
