/*
 * Holds the constant authentication scheme name "OnPrem" for shared reference.
 */
namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension.OnPrem;

public static class OnPremDefaults
{
    public const string AuthenticationScheme = "OnPrem";
}
