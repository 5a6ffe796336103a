/*
 * Configuration record for the General section: a developer-mode flag and three required job
 * schedules. One constructor binds itself directly from IConfiguration, and the parameterless one
 * leaves the properties for a binder to fill.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Configuration;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;

public record GeneralSettings
{
    public const string SectionName = "General";

    public bool DeveloperMode { get; set; }

    [Required]
    public JobSettings ProcessCommandJob { get; init; }

    [Required]
    public JobSettings GetCommandJob { get; init; }

    [Required]
    public JobSettings SendBufferMessagesCommandJob { get; init; }

    public GeneralSettings(IConfiguration configuration)
    {
        // Bind sets only the keys present in the section, so absent job entries stay null.
        // Required is not checked during this call.
        configuration.GetSection(SectionName).Bind(this);
    }

    public GeneralSettings() { }
}
