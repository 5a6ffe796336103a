/*
 * Adds no members, so only its type tells this asset event apart from the others.
 */
namespace BravaTia.BrokerClient.Models.BrokerAssetEvents;

public class BrokerAssetSync : BrokerAsset
{
}
