/*
 * Marks a property with no data; only its presence matters.
 */
namespace BravaTia.CloudBrokerAgent.Helpers.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class SecretAttribute : Attribute
{
    public SecretAttribute()
    {
    }
}
