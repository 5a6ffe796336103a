/*
 * Configures Kestrel's single listening endpoint from the Kestrel configuration section, on all
 * IPv4 interfaces. It serves HTTPS when a certificate file and a password are both set, and plain
 * HTTP otherwise.
 */
using Microsoft.AspNetCore.Server.Kestrel.Core;
using System.Net;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.KestrelExtension
{
    public record KestrelConfig
    {
        public int Port { get; set; } = 7572;
        public string CertificatePath { get; set; } = string.Empty;
        public string CertificatePassword { get; set; } = string.Empty;
        /// <summary>
        /// An existing certificate file with an empty password still counts as no SSL
        /// configuration.
        /// </summary>
        public bool HasSslConfig => File.Exists(CertificatePath) && !string.IsNullOrEmpty(CertificatePassword);
    }

    public static class KestrelExtension
    {
        public static WebApplicationBuilder UseServiceKestrel(this WebApplicationBuilder app)
        {
            // When the section is absent the defaults apply, so the service listens on port 7572.
            var config = app.Configuration.GetSection("Kestrel").Get<KestrelConfig>() ?? new KestrelConfig();
            app.WebHost.UseUrls().ConfigureKestrel(options =>
            {
                if (!config.HasSslConfig)
                {
                    options.Listen(IPAddress.Any, config.Port);
                    return;
                }
                options.Listen(IPAddress.Any, config.Port, listenOptions =>
                {
                    listenOptions.UseHttps(config.CertificatePath, config.CertificatePassword);
                });
            });
            return app;
        }
    }
}
