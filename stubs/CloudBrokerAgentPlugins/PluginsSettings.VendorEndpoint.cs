// Stands in for the vendors' SaaS plug-ins: the setting (Plugins:VendorEndpoint) that points the
// stand-in plug-ins at their vendor endpoints, {VendorEndpoint}/{plugin type in lower case}.
namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

public partial class PluginsSettings
{
    public string VendorEndpoint { get; set; }
}
