// Stands in for the vendors' SaaS plug-ins (browser scrapers of the vendor portals), which are not
// part of the code base: the credential every stand-in plug-in is built from. The plug-in reads the
// vendor endpoint Url, else {Plugins:VendorEndpoint}/{plugin type} (the BrokerHub stand-in serves one
// per plug-in under /vendor/{name}).
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using Newtonsoft.Json;

namespace BravaTia.CloudBrokerAgent.Plugins.Plugins;

public abstract class VendorEndpointCredential : ICredential
{
    private IPlugin _plugin;

    [FormType(FormType.Text)]
    public string Url { get; set; }

    [FormType(FormType.TextboxAllowEmpty)]
    public string UserName { get; set; }

    [Secret]
    [FormType(FormType.Password)]
    public string Password { get; set; }

    public PluginType PluginType { get; set; }

    [JsonIgnore]
    public PluginsSettings PluginsSettings { get; set; }

    [JsonIgnore]
    public CustomerInfo Customer { get; set; }

    [JsonIgnore]
    public string EndpointUrl => !string.IsNullOrEmpty(Url) ? Url : $"{PluginsSettings?.VendorEndpoint}/{PluginType.ToString().ToLowerInvariant()}";

    [JsonIgnore]
    public IPlugin Plugin => _plugin ??= CreatePlugin();

    protected abstract IPlugin CreatePlugin();
}
