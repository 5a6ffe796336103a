/*
 * Stores details about each request's caller in HttpContext.Items under cloud_customer_name,
 * user_name and user_email for later stages to read. Invoke first fills any missing key with an
 * empty string. For authenticated users only, it then overwrites all three from claims, and
 * finally it calls the next middleware. The extension method registers the middleware, and it must
 * run after authentication for the claims to be present.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public class RequestInformationMiddleware
    {
        private readonly RequestDelegate _next;

        public RequestInformationMiddleware(RequestDelegate next)
        {
            _next = next;
        }


        public async Task Invoke(HttpContext httpContext)
        {
            // These defaults make downstream readers get a string, never null, even on anonymous
            // requests; earlier values stay unless SetRequestInfo replaces them.
            if (httpContext.Items["cloud_customer_name"] == null)
            {
                httpContext.Items["cloud_customer_name"] = "";
            }

            if (httpContext.Items["user_name"] == null)
            {
                httpContext.Items["user_name"] = "";
            }

            if (httpContext.Items["user_email"] == null)
            {
                httpContext.Items["user_email"] = "";
            }

            SetRequestInfo(httpContext);

            await _next(httpContext);
        }

        private string GetClaimValue(HttpContext httpContext, string claimType)
        {
            var claim = httpContext.User.Claims.Any(c => c.Type == claimType) ? httpContext.User.FindFirst(c => c.Type == claimType) : null;
            return claim == null ? "" : claim.Value;
        }

        private void SetRequestInfo(HttpContext httpContext)
        {
            if (!httpContext.User.Identity.IsAuthenticated)
            {
                return;
            }

            // customer_name takes priority over client_customer_name; with neither claim, the item
            // becomes an empty string, replacing any earlier value.
            var cloudCustomerClaim = httpContext.User.Claims.Any(c => c.Type == "customer_name") ? httpContext.User.FindFirst(c => c.Type == "customer_name") :
                httpContext.User.Claims.Any(c => c.Type == "client_customer_name") ? httpContext.User.FindFirst(c => c.Type == "client_customer_name") : null;

            var cloudCustomerClaimValue = cloudCustomerClaim == null ? "" : cloudCustomerClaim.Value;

            httpContext.Items["cloud_customer_name"] = cloudCustomerClaimValue;
            httpContext.Items["user_name"] = GetClaimValue(httpContext, "name");
            httpContext.Items["user_email"] = GetClaimValue(httpContext, "email");
        }
    }

    public static class RequestInformationMiddlewareExtensions
    {
        public static IApplicationBuilder UseRequestInformation(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<RequestInformationMiddleware>();
        }
    }
}
