/*
 * Static helpers that turn the Source of a broker request, asset or LAC message into a
 * BrokerSource. When the message itself or its Source is null, they fall back to the enum value 0.
 */
using BravaTia.BrokerClient.Models;
using BravaTia.BrokerClient.Models.BrokerAssetEvents;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.BrokerClient.Models.LAC.LACMessage;

namespace BravaTia.BrokerClient.Helpers.Method
{
	public class BrokerSourceData
	{
		public static BrokerSource GetBrokerSourceFromBrokerMessage(BaseBrokerRequest brokerMessage)
		{
			return (BrokerSource)(brokerMessage?.Source != null ? brokerMessage.Source : 0);
		}

		public static BrokerSource GetBrokerSourceFromAssetMessage(BrokerAsset brokerAsset) 
		{
			return (BrokerSource)(brokerAsset?.Source != null ? brokerAsset.Source : 0);
		}

		public static BrokerSource GetBrokerSourceFromLACMessage(LACMessage lACMessage)
		{
			return (BrokerSource)(lACMessage?.Source != null ? lACMessage.Source : 0);
		}
	}
}
