using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;

/// <summary>
/// A stored credential rebuilt as its plug-in's credential class; Plugin does the work with it.
/// </summary>
public interface ICredential
{
    IPlugin Plugin { get; }
    PluginType PluginType { get; set; }
    PluginsSettings PluginsSettings { get; set; }
    CustomerInfo Customer { get; set; }
}
