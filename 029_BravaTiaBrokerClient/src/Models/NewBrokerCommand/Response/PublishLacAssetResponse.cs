/*
 * Adds nothing to the base response fields, so Status starts as OK.
 */
namespace BravaTia.BrokerClient.Models.NewBrokerCommand.Response
{
    public class PublishLacAssetResponse : BrokerCommandResponseBase
    {
    }
}
