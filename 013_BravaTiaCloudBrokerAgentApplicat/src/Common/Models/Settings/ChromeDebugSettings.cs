/*
 * Holds the DebugEnabled flag for the ChromeDebug configuration section.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;

public record ChromeDebugSettings
{
    public const string SectionName = "ChromeDebug";

    public bool DebugEnabled { get; set; }
}
