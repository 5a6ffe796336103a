/*
 * Lists the available tenants and the white-listed tenants, both starting as empty lists.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;

public class ListTenantsConfiguration
{
    public List<string> AvailableTenants { get; set; } = new();
    
    public List<string> WhiteListedTenants { get; set; } = new();
}
