/*
 * Adds an untyped Data payload to the base command fields. Data starts as a bare object rather
 * than null.
 */
using Newtonsoft.Json;
using BravaTia.BrokerClient.Models.NewBrokerCommand.Request;

namespace BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand
{
    public class DeployLacRulesCommand:BrokerCommandRequestBase
    {
        public object Data { get; set; } = new object();
    }
}
