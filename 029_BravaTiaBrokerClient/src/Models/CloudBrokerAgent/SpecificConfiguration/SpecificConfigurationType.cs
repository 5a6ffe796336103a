/*
 * Names the kinds of specific configuration; an enum-level attribute links each non-generic kind
 * to a configuration class.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;

public enum SpecificConfigurationType
{
    Generic,
    [SpecificConfiguration(typeof(ListTenantsConfiguration))]
    AutodescCloud,
    [SpecificConfiguration(typeof(ListTenantsConfiguration))]
    Tenants = AutodescCloud
}
