/*
 * Record holding the Authority string, with SectionName naming its configuration section.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public record AuthSettings
{
    public const string SectionName = "Auth";

    public string Authority { get; set; }
}
