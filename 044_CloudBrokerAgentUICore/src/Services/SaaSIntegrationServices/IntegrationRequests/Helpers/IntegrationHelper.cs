using System;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Helpers;

public static class IntegrationHelper
{
    /// <summary>
    /// Parses the service name from a URL by extracting the second-level domain.
    /// </summary>
    /// <param name="url">The URL to parse.</param>
    /// <returns>The main part of the domain (e.g., "app.netlify" from "https://app.netlify.com/sites/...").</returns>
    public static string ParseServiceNameFromUrl(string url)
    {
        // new Uri throws on a relative or malformed address; in Handle this call sits outside the
        // try, so the exception reaches the caller.
        var uri = new Uri(url);
        var host = uri.Host; // e.g., "app.netlify.com"
        if (host.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
        {
            host = host.Substring(4);
        }

        var parts = host.Split('.');
        return parts.Length >= 2 
            ? $"{parts[0]}.{parts[1]}"
            : parts[0];
    }
}
