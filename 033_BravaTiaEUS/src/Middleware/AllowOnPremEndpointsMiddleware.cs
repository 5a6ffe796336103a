/*
 * Answers 404 for endpoints marked with OnPremOnlyAttribute whenever the config reports cloud
 * mode, and lets every other request through untouched. It reads the endpoint that routing has
 * already selected, so it must run after UseRouting.
 */
using Microsoft.AspNetCore.Http;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using System.Threading.Tasks;

namespace BravaTia.EUS.Middleware
{
    public class AllowOnPremEndpointsMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IConfig _config;

        public AllowOnPremEndpointsMiddleware(RequestDelegate next, IConfig config)
        {
            _next = next;
            _config = config;
        }

        public Task Invoke(HttpContext httpContext)
        {
            var attribute = httpContext.GetEndpoint()?.Metadata.GetMetadata<OnPremOnlyAttribute>();
            if (attribute != null && _config.IsCloudMode)
            {
                // This swaps the routed endpoint instead of ending the request here, so the later
                // endpoint middleware runs this 404 delegate rather than the real action.
                httpContext.SetEndpoint(new Endpoint(
               context =>
               {
                   context.Response.StatusCode = StatusCodes.Status404NotFound;
                   return Task.CompletedTask;
               },
               EndpointMetadataCollection.Empty, string.Empty));
            }

            return _next(httpContext);
        }
    }
}
