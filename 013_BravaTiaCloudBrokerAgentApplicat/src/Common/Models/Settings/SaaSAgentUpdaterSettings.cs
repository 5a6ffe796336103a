using System.ComponentModel.DataAnnotations;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;

/// <summary>
/// Represents the settings used by the SaaS agent updater
/// </summary>
public sealed class SaaSAgentUpdaterSettings
{
    /// <summary>
    /// Declaration of the settings' section
    /// </summary>
    public const string SectionName = "UpdaterSettings";

    /// <summary>
    /// Property of the file path where the msi exe file is located
    /// </summary>
    [Required]
    public string MsiExeUpdaterFilePath { get; set; } = "C:/temp/bravatia/saasagent";
}
