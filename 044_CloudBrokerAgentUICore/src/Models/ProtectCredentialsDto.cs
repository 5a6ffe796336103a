/*
 * Holds credential fields plus a PluginType; every string member is nullable, and PluginType
 * defaults to its enum's zero value.
 */
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace CloudBrokerAgentUI.Core.Models;

public record ProtectCredentialsDto
{
    public int Id { get; set; }

    public string? UserName { get; set; }

    public string? Password { get; set; }

    public string? AccountUrl { get; set; }

    public PluginType PluginType { get; set; }
}
