/*
 * Defines a data-less marker for enum fields or whole enums, plus a sealed subtype that applies
 * only to fields.
 */
namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
public class SpecificConfigurationAttribute : Attribute
{
    public SpecificConfigurationAttribute()
    {
    }
        
}

/// <summary>
/// Because it derives from SpecificConfigurationAttribute, a search for the base attribute type
/// also matches this one.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class ListedTenantsConfigurationAvailableAttribute : SpecificConfigurationAttribute
{
    public ListedTenantsConfigurationAvailableAttribute()
    {
    }
}
