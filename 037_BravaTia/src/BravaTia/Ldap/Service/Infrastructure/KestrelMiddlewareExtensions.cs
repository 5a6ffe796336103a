/*
 * Configures Kestrel from stored settings: the request body limit comes from the app config, while
 * the port and the HTTPS choice come from the config factory's Kestrel section. With SSL enabled
 * it binds HTTPS using the configured certificate file and the decrypted password.
 */
using System;
using System.Net;
using Microsoft.AspNetCore.Hosting;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public static class KestrelMiddlewareExtensions
    {
        public static IWebHostBuilder ConfigureKestrel(this IWebHostBuilder app, ILdapServiceConfigFactory configFactory)
        {
            return app.UseKestrel(options =>
            {
                // This config is built from the default config path, not from any path registered
                // in the container.
                var ldapServiceAppConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
                // The setting is in megabytes and is converted to bytes, e.g. 30 becomes
                // 31,457,280.
                options.Limits.MaxRequestBodySize = ldapServiceAppConfig.MaxRequestBodySizeMegabytes * 1024 * 1024;
                if (!configFactory.Config.Kestrel.UseSsl)
                {
                    // Without SSL it listens on plain HTTP on every network interface.
                    options.Listen(IPAddress.Any, configFactory.Config.Kestrel.Port);
                }
                else
                {
                    string certPassword;
                    try
                    {
                        // If decryption throws, the stored value is used as the plain password.
                        certPassword = Encryptor.Decrypt(configFactory.Config.Kestrel.CertPassword);
                    }
                    catch (Exception)
                    {
                        certPassword = configFactory.Config.Kestrel.CertPassword;
                    }
                    options.Listen(IPAddress.Any, configFactory.Config.Kestrel.Port,
                        listenOptions => { listenOptions.UseHttps(configFactory.Config.Kestrel.CertFileName, certPassword); });
                }
            });
        }
    }
}
