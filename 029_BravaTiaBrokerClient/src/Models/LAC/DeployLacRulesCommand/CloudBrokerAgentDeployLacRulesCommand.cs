/*
 * Wraps a rule deployment command, which is created empty so a new instance never holds null
 * there. It also has string constants for the command key, the full type name of
 * DeployLacRulesCommand, and an update command.
 */
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand
{
    public class CloudBrokerAgentDeployLacRulesCommand
    {
        public const string COMMAND_KEY = "deploy_lac_rule";

        public const string COMMAND_NAME = "BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand";

        public const string UpdateSaaSAgentCommand = "Update_SaaSAgent_Command";

        public DeployLacRulesCommand DeployLacRulesCommand { get; set; }=new DeployLacRulesCommand();
    }
}
