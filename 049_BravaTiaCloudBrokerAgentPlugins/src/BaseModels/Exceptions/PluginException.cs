namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Exceptions;

/// <summary>
/// A plug-in or credential request that cannot be carried out.
/// </summary>
public class PluginException : Exception
{
    public PluginException(string message) : base(message)
    {
    }
}
