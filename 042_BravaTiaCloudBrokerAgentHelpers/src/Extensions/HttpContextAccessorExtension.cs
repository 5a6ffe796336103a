/*
 * Reads values for the current request through IHttpContextAccessor, returning null when there is
 * no request context.
 */
using Microsoft.AspNetCore.Http;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions;

public static class HttpContextAccessorExtension
{
    public static string? GetClaimValue(this IHttpContextAccessor httpContextAccessor, string type)
    {
        var httpContext = httpContextAccessor.HttpContext;
        if (httpContext is null)
        {
            return null;
        }
        
        // Only an explicit false stops here; a null Identity still falls through to the claims
        // search.
        if (httpContext.User.Identity?.IsAuthenticated == false)
        {
            return null;
        }
        
        return httpContext.User.Claims.FirstOrDefault(x => x.Type == type)?.Value;
    }

    public static string? GetItemValue(this IHttpContextAccessor accessor, string itemsKey)
    {
        // Non-string values and empty strings both come back as null.
        var value = accessor.HttpContext?.Items[itemsKey] as string;
        if (!string.IsNullOrEmpty(value))
        {
            return value;
        }

        return null;
    }
}
