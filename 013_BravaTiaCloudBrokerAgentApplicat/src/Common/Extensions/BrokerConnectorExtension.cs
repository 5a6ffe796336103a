using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector;

namespace BravaTia.CloudBrokerAgent.Application.Common.Extensions;

/// <summary>
/// Provider for BrokerConnector extensions
/// </summary>
public static class BrokerConnectorExtension
{
    /// <summary>
    /// Adding settings schema
    /// </summary>
    /// <param name="builder"></param>
    /// <returns></returns>
    public static WebApplicationBuilder AddBrokerHubConnectorSettings(this WebApplicationBuilder builder)
    {
        // Optional is false, so startup throws if connectorsettings.json is missing;
        // reloadOnChange re-reads the file after edits.
        builder.Configuration.AddJsonFile($"{BrokerHubConnectorSettings.ConfigFileName}", false, true);

        return builder;
    }
}
