/*
 * At startup, registers the OnPrem authentication scheme as the default and adds the HTTP context
 * accessor. It then maps controller endpoints with AllowAnonymous metadata.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Authorization;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension.OnPrem;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Routing;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.AuthExtension;

public static class AuthenticationExtension
{
    public static WebApplicationBuilder AddAuthentication(this WebApplicationBuilder builder)
    {
        // Passing "OnPrem" to AddAuthentication makes it the default scheme, and the same string
        // must name the registered handler.
        builder.Services.AddAuthentication("OnPrem")
            .AddScheme<OnPremAuthenticationOptions, OnPremAuthenticationHandler>("OnPrem", null);

        builder.Services.AddHttpContextAccessor();

        return builder;
    }

    public static IApplicationBuilder UseCloudBrokerAuthentication(this IApplicationBuilder app)
    {
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers().WithMetadata(new AllowAnonymousAttribute());
        });

        return app;
    }
}
