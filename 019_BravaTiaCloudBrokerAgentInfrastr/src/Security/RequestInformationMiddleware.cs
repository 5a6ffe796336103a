/*
 * ASP.NET Core middleware that stores the caller's customer name in HttpContext.Items under
 * "cloud_customer_name" before passing the request on. The entry is first defaulted to an empty
 * string, then overwritten from the user's claims when the user is authenticated.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Security
{
    internal sealed class RequestInformationMiddleware
    {
        private readonly RequestDelegate _next;

        public RequestInformationMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext httpContext)
        {
            var items = httpContext.Items;

            // Only a null entry is replaced, so a value set earlier in the pipeline stays unless a
            // claim overrides it.
            if (items["cloud_customer_name"] == null)
            {
                items["cloud_customer_name"] = "";
            }

            SetRequestInfo(httpContext);

            // Runs after the item is set, so later middleware can read it.
            await _next(httpContext);

        }

        private static void SetRequestInfo(HttpContext httpContext)
        {
            var identity = httpContext.User.Identity;
            // A null Identity does not return here and still goes on to the claim lookup.
            if (identity != null && !identity.IsAuthenticated)
            {
                return;
            }

            Claim claim = null;

            // "customer_name" wins over "client_customer_name"; if several claims share a type,
            // the first one is used.
            if (httpContext.User.Claims.Any(c => c.Type == "customer_name"))
            {
                claim = httpContext.User.FindFirst(c => c.Type == "customer_name");
            }
            else if (httpContext.User.Claims.Any(c => c.Type == "client_customer_name"))
            {
                claim = httpContext.User.FindFirst(c => c.Type == "client_customer_name");
            }

            if (claim == null)
            {
                return;
            }

            string value = claim.Value;
            httpContext.Items["cloud_customer_name"] = value;
        }
    }
}
