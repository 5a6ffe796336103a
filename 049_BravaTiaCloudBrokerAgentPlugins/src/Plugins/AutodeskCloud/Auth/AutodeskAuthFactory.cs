namespace BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

/// <summary>
/// The sign-in methods offered for the Autodesk portal, as (value, display name) pairs.
/// </summary>
public static class AutodeskAuthFactory
{
    public static Tuple<string, string>[] GetAvailableAuthMethods() =>
    [
        Tuple.Create("None", "Autodesk ID"),
        Tuple.Create("Azure", "Microsoft Entra ID"),
        Tuple.Create("Okta", "Okta"),
        Tuple.Create("Google", "Google")
    ];
}
