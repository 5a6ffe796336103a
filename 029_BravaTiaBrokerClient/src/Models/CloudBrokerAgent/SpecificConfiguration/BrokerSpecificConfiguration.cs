/*
 * Holds one optional setting as an availability flag, a Type tag and a string Value, plus an
 * attribute class that stores one Type given at construction.
 */
namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.SpecificConfiguration;

public class BrokerSpecificConfiguration
{
    public bool IsAvailable { get; set; }
    
    public SpecificConfigurationType  Type { get; set; }
    
    public string Value { get; set; }
}

public class SpecificConfigurationAttribute : Attribute
{
     public SpecificConfigurationAttribute(Type objectType) => ObjectType = objectType;

     public Type ObjectType { get; }
}
