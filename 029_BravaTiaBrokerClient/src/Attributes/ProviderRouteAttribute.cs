/*
 * Tags an enum field with a route, stored lower-cased whatever case is given.
 */
namespace BravaTia.BrokerClient.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class ProviderRouteAttribute(string route) : Attribute
{
    public string Route { get; } = route.ToLowerInvariant();
}
