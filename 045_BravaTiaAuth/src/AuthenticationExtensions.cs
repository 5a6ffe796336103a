using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;

namespace BravaTia.Auth
{
    public static class AuthenticationExtensions
    {
        /// <summary>
        /// Makes bearer tokens issued by the BravaTia identity server (settings.Authority, read
        /// through its discovery document and keys) for settings.Audience the default
        /// authentication of the component.
        /// </summary>
        public static AuthenticationBuilder AddJalderenAuthentication(this IServiceCollection services, AuthSettings settings)
        {
            return services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
                .AddJwtBearer(options =>
                {
                    options.Authority = settings?.Authority;
                    options.Audience = settings?.Audience;
                    options.RequireHttpsMetadata = false;
                });
        }
    }
}
