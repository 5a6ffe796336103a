/*
 * Adds nothing to the base response's id, servers, vendor, status and message.
 */
using BravaTia.BrokerClient.Models.NewBrokerCommand.Response;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse
{
    public class DeployLacRulesCommandResponse : BrokerCommandResponseBase
    {}
}
