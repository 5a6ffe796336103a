/*
 * Small helpers for enum member names and for credentials derived from configuration.
 */
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Config;
using System;

namespace BravaTia.Shared;

public static class Utils
{
    public static string GetEnumValueName<T>(this T enumValue) where T : System.Enum
    {
        // Returns null when enumValue is not a defined member, such as a combined flag value.
        return Enum.GetName(typeof(T), enumValue);
    }
    /// <summary>
    /// Copies five config values into a new ClientCredentials; because this is a public static
    /// field, it can be reassigned.
    /// </summary>
    public static Func<IConfig, ClientCredentials> GetClientCredentials = (config) =>
    {
        return new ClientCredentials
        {
            ClientId = config.ClientId,
            ClientSecret = config.ClientSecret,
            CloudLocation = config.CloudLocation,
            UseSecurity = config.UseSecurity,
            IsCloudMode = config.IsCloudMode
        };
    };
}
