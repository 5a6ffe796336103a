/*
 * Adds countries.json to app configuration at startup; the file is required and is reloaded when
 * it changes on disk.
 */
using Microsoft.AspNetCore.Builder;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.CountriesSettingsExtension;

public static class CountriesSettingsExtension
{
    public static WebApplicationBuilder AddCountriesSettings(this WebApplicationBuilder builder)
    {
        builder.Configuration
            .AddJsonFile("countries.json", optional: false, reloadOnChange: true);

        return builder;
    }
}
