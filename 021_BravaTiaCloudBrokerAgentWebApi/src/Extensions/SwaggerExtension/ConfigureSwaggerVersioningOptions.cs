/*
 * Adds one Swagger document per API version group reported by the versioned API explorer, so each
 * version gets its own swagger.json. SwaggerExtension registers this class as an options
 * configurator, so it runs when SwaggerGenOptions are first resolved.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.SwaggerExtension
{
    [ExcludeFromCodeCoverage]
    public class ConfigureSwaggerVersioningOptions : IConfigureNamedOptions<SwaggerGenOptions>, IConfigureOptions<SwaggerGenOptions>
    {
        private readonly IApiVersionDescriptionProvider _provider;

        public ConfigureSwaggerVersioningOptions(IApiVersionDescriptionProvider provider)
        {
            _provider = provider;
        }
        public void Configure(SwaggerGenOptions options)
        {
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            foreach (var description in _provider.ApiVersionDescriptions)
            {
                // The document key is the group name, which must match the name used in the UI
                // endpoint path; the title is null when there is no entry assembly.
                options.SwaggerDoc(description.GroupName, new OpenApiInfo()
                {
                    Title = Assembly.GetEntryAssembly()?.GetName().Name,
                    Version = $"v{description.ApiVersion}",
                    Description = $"Build version: {assemblyVersion}"
                });
            }
        }

        public void Configure(string? name, SwaggerGenOptions options)
        {
            Configure(options);
        }
    }
}
