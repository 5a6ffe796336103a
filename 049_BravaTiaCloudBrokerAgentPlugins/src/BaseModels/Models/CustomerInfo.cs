namespace BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

/// <summary>
/// The customer (tenant) a credential belongs to.
/// </summary>
public class CustomerInfo
{
    public CustomerInfo()
    {
    }

    public CustomerInfo(string name)
    {
        Name = name;
    }

    public string Name { get; set; }
}
