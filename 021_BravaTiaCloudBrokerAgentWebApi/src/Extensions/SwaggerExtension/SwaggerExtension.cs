/*
 * Wires API versioning, the versioned API explorer and Swagger generation into the service
 * collection, and gives the Swagger UI one endpoint per discovered API version. The explorer's
 * group names feed both ConfigureSwaggerVersioningOptions, which creates one document per group,
 * and AddVersioningOption, which points the UI at those documents, so the two agree on names.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System.Reflection;


namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.SwaggerExtension
{
    public static class SwaggerExtension
    {
        public static WebApplicationBuilder AddSwaggerGenExt(this WebApplicationBuilder app, int majorVersion = 1, int minorVersion = 0)
        {
            app.Services.AddApiVersioning(options =>
                {
                    // Requests that name no version are routed to majorVersion.minorVersion, 1.0
                    // by default, and responses list the supported versions in headers.
                    options.DefaultApiVersion = new ApiVersion(majorVersion, minorVersion);
                    options.AssumeDefaultVersionWhenUnspecified = true;
                    options.ReportApiVersions = true;
                });

            app.Services.AddVersionedApiExplorer(options =>
            {
                // Group names are v plus the formatted version, and SubstituteApiVersionInUrl
                // replaces a version route parameter with that value in documented paths.
                options.GroupNameFormat = "'v'VVV";
                options.SubstituteApiVersionInUrl = true;
            });
            app.Services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerVersioningOptions>();

            app.Services.AddSwaggerGen(options =>
            {

                var xmlFileName = $"{typeof(Program).Assembly.GetName().Name}.xml";
                var xmlPath = Path.Combine(AppContext.BaseDirectory, xmlFileName);
                // When the XML documentation file is missing, generation continues without its
                // descriptions.
                if (File.Exists(xmlPath))
                {
                    options.IncludeXmlComments(xmlPath);
                }

                // Declared as an API key in the Authorization header, so the UI sends exactly what
                // the user types, which is why the Bearer prefix must be typed too.
                options.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
                {
                    Description = @"JWT Authorization header using the Bearer scheme.<br>
                        Enter 'Bearer' [space] and then your token in the text input below.<br>
                        Example: 'Bearer 12345abcdef'",
                    Name = "Authorization",
                    In = ParameterLocation.Header,
                    Type = SecuritySchemeType.ApiKey,
                    Scheme = "Bearer"
                });

                // An empty scope list applied globally marks every operation as needing the Bearer
                // definition.
                options.AddSecurityRequirement(new OpenApiSecurityRequirement
                    {
                        {new OpenApiSecurityScheme
                            {
                                Reference = new OpenApiReference
                                {
                                    Type = ReferenceType.SecurityScheme,
                                    Id = "Bearer"
                                },
                                Scheme = "oauth2",
                                Name = "Bearer",
                                In = ParameterLocation.Header
                            },
                            new List<string>()
                        }
                    });
            });

            return app;
        }

        public static SwaggerUIOptions AddVersioningOption(this SwaggerUIOptions options, string swaggerTitle, IHost app)
        {
            options.DocumentTitle = $"{swaggerTitle} - {options.DocumentTitle}";
            // Needs the built host, since the provider is resolved from its services.
            var provider = app.Services.GetRequiredService<IApiVersionDescriptionProvider>();
            foreach (var description in provider.ApiVersionDescriptions)
            {
                // The path is relative to the UI page, so with the default /swagger/index.html it
                // resolves to /swagger/{group}/swagger.json.
                options.SwaggerEndpoint($"../swagger/{description.GroupName}/swagger.json", $"v{description.ApiVersion}");
            }
            return options;
        } 
    }
}
