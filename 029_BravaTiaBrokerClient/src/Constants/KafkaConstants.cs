/*
 * Names for the broker command results consumer and the command request publisher.
 */
namespace BravaTia.BrokerClient.Constants;

public static class KafkaConstants
{
	//READ/WRITE TOPICS
    public const string BrokerCommandsResultsConsumer = "BrokerCommandsResultsConsumer";

	public const string BrokerCommandsRequestPublisher = "BrokerCommandsRequestPublisher";
}
