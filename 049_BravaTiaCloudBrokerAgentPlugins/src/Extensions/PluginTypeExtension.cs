/*
 * Extension methods on PluginType that say what a plug-in offers. Most pass straight to static
 * readers on PluginOptionAttribute or TokenUsageCapableAttribute. The two specific-configuration
 * checks reflect over the enum field of the member themselves and only test whether a marker
 * attribute is present.
 */
using System.Reflection;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Plugins.Extensions;

/// <summary>
/// What a plug-in offers, read from the attributes on its PluginType member.
/// </summary>
public static class PluginTypeExtension
{
    public static string GetPluginName(this PluginType pluginType) => PluginOptionAttribute.GetPluginName(pluginType);
    public static string GetPluginURL(this PluginType pluginType) => PluginOptionAttribute.GetPluginURL(pluginType);
    public static JobDetails GetJobDetails(this PluginType pluginType) => PluginOptionAttribute.GetJobDetails(pluginType);
    public static bool IsLACAvailable(this PluginType pluginType) => PluginOptionAttribute.IsLACAvailable(pluginType);
    public static bool IsUsageReportAvailable(this PluginType pluginType) => PluginOptionAttribute.IsUsageReportAvailable(pluginType);
    public static bool IsSSOAvailable(this PluginType pluginType) => PluginOptionAttribute.IsSSOAvailable(pluginType);
    public static bool IsAccountUrlAvailable(this PluginType pluginType) => PluginOptionAttribute.IsAccountUrlAvailable(pluginType);
    public static bool IsLocalStorageAllowed(this PluginType pluginType) => PluginOptionAttribute.IsLocalStorageAllowed(pluginType);
    public static bool IsProtectedCredentialAvailable(this PluginType pluginType) => PluginOptionAttribute.IsProtectedCredentialAvailable(pluginType);
    public static bool IsTokenUsageCapable(this PluginType pluginType) => TokenUsageCapableAttribute.IsTokenUsageCapable(pluginType);
}

/// <summary>
/// The plug-in specific configurations (tenant lists) a PluginType member is marked with.
/// </summary>
public static class GetSpecificConfigurationTypes
{
    /// <summary>
    /// GetField looks the member up by name; a value without a member, such as (PluginType)99,
    /// gives "99", so GetField returns null and the check returns false.
    /// </summary>
    public static bool IsSpecificConfigurationAvailable(this PluginType pluginType)
        => typeof(PluginType).GetField(pluginType.ToString())?.GetCustomAttribute<SpecificConfigurationAttribute>() != null;

    /// <summary>
    /// Of the members of PluginType, only the first carries this attribute, so this returns true
    /// only for it.
    /// </summary>
    public static bool IsListedTenantsType(this PluginType pluginType)
        => typeof(PluginType).GetField(pluginType.ToString())?.GetCustomAttribute<ListedTenantsConfigurationAvailableAttribute>() != null;
}
