/*
 * Adds LacText and a command key string to the base request fields.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Request
{
    public class PublishLacAssetRequest: BrokerCommandRequestBase
    {
        public const string COMMAND_KEY = "save_option_file";

        public string LacText { get; set; }
    }
}
