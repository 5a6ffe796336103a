/*
 * Common payload for broker asset events: broker id, source, server info, port asset and specific
 * configuration, all unset by default so a sender fills only what applies.
 */
using BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.BrokerAssetEvents;

public class BrokerAsset
{
    public string BrokerId { get; set; }

    public BrokerSource? Source { get; set; } = null;


    public BrokerAssetServer ServerInfo { get; set; } = null;

    public BrokerAssetPort Asset { get; set; } = null;

    public BrokerSpecificConfiguration BrokerSpecificConfiguration { get; set; } = null;
}
