/*
 * Alert about a SaaS agent that adds host, tenant and service identifiers to the base alert
 * fields.
 */
namespace BravaTia.BrokerClient.Models.Alert;

public class SAASAgentAlert : BaseAlert
{
    public string HostName { get; set; }   

    public string TenantId { get; set; } = null;

    public string ServiceType { get; set; } = string.Empty;
    public string Service { get; set; } = string.Empty;

}
