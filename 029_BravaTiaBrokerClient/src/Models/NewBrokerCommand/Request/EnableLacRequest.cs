/*
 * Adds only a command key string to the base request fields.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class EnableLacRequest : BrokerCommandRequestBase
    {
        public const string COMMAND_KEY = "enable_option_file";
    }
}
