/*
 * Wraps a rule deployment response, created empty on construction. It carries the same command key
 * string as the deploy command and the full type name of the response.
 */
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse
{
    public class CloudBrokerAgentDeployLacRulesCommandResponse
    {
        public const string COMMAND_KEY = "deploy_lac_rule";

        public const string COMMAND_NAME = "BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommandResponse.DeployLacRulesCommandResponse";

        public DeployLacRulesCommandResponse DeployLacRulesCommandResponse { get; set; } = new DeployLacRulesCommandResponse();
    }
}
