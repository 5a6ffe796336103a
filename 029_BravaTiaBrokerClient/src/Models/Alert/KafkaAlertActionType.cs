/*
 * Holds the action-type string constant used for SaaS agent alerts.
 */
namespace BravaTia.BrokerClient.Models.Alert;

public class KafkaAlertActionType
{
    public const string SAASAgentAlert = "SAASAgentAlert"; 
}
