/*
 * Asset-modified event with exactly the fields of AIProxyAssetInfo.
 */
namespace BravaTia.BrokerClient.Models.AIProxy.Asset;

public class AIProxyAssetModified : AIProxyAssetInfo
{
}
