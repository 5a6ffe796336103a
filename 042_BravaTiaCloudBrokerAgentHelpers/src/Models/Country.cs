namespace BravaTia.CloudBrokerAgent.Helpers.Models;

/// <summary>
/// One entry of countries.json, handed to the plug-ins for location rules.
/// </summary>
public class Country
{
    public string Name { get; set; }
    public string Code { get; set; }
}
