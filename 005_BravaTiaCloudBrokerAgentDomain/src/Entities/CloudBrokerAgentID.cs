/*
 * Stored record holding this agent's cloud broker identifier.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Entities;

public class CloudBrokerAgentID : BaseEntityExt
{
    public const string CollectionName = "cloudbrokerAgentid";
    public string? CloudBrokerID { get; set; }
}
