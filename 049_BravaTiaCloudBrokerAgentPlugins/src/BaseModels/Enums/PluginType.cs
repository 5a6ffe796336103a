/*
 * Lists the plug-in kinds as an enum whose attributes carry each plug-in's settings. The using
 * directives bring in the credential and metadata classes that those attributes name through
 * typeof. PluginTypeExtension reads the attributes back by reflection.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.CloudLicenseDataService;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi.Models;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.JobScheduler;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.PlatformLsf;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

/// <summary>
/// The plug-ins the agent knows; each member's PluginOption names its credential class and what
/// the plug-in offers. Stored credentials keep the member's number.
/// </summary>
public enum PluginType
{
    /// <summary>
    /// No member has an explicit value, so the members are 0 to 4 in declaration order; inserting
    /// or reordering a member would renumber the credentials that are already stored.
    /// </summary>
    [PluginOption(typeof(AutodeskCloudCredential), "Autodesk Cloud", SampleRate.Hourly, "https://manage.autodesk.com", false,
        isProtectedCredentialStore: true, lacAvailable: true, localStorageAvailable: true, usageReportAvailable: true, sSOAvailable: true)]
    [ListedTenantsConfigurationAvailable]
    AutodeskCloud,

    [PluginOption(typeof(CloudLicenseDataServiceCredential), "Cloud License Data Service", SampleRate.Hourly, "https://licensing.cloud",
        lacAvailable: false, localStorageAvailable: true)]
    CloudLicenseDataService,

    /// <summary>
    /// This member passes no URL argument, unlike the others.
    /// </summary>
    [PluginOption(typeof(JobSchedulerCredential), "Job Scheduler", SampleRate.FiveMinutes, lacAvailable: false)]
    JobSchedulerPlugin,

    [PluginOption(typeof(PlatformLsfCredential), "Platform LSF", SampleRate.Daily, "https://lsf.platform", false,
        lacAvailable: true, sSOAvailable: true)]
    Platform_LSF,

    /// <summary>
    /// This is the only member marked TokenUsageCapable and PluginMetadata, so IsTokenUsageCapable
    /// is true only for it.
    /// </summary>
    [PluginOption(typeof(CursorAiCredential), "Cursor AI", SampleRate.Hourly, "https://cursor.com/dashboard", false,
        isProtectedCredentialStore: true, lacAvailable: false)]
    [TokenUsageCapable]
    [PluginMetadata(typeof(CursorAiMetadata))]
    CursorAi
}
