/*
 * Adds only a command key string to the base request fields.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class StopMonitoringLacRequest : BrokerCommandRequestBase
    {
        public const string COMMAND_KEY = "stop_watch_option_file";
    }
}
