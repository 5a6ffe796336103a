using System;
using System.Net;
using Microsoft.AspNetCore.Hosting;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Common;

namespace BravaTia.Ldap.Agent
{
    public static class KestrelMiddlewareExtensions
    {
        /// <summary>
        /// Listens on 127.0.0.1 at the port of the agent config's Kesterel section, with its certificate when
        /// UseSsl is set (a password that does not decrypt is taken as plain text).
        /// </summary>
        public static IWebHostBuilder ConfigureKestrel(this IWebHostBuilder app, LdapAgentConfigFactory configFactory)
        {
            return app.UseKestrel(options =>
            {
                var kestrel = configFactory.Config.Kesterel;
                if (!kestrel.UseSsl)
                {
                    options.Listen(IPAddress.Loopback, kestrel.Port);
                }
                else
                {
                    string certPassword;
                    try
                    {
                        certPassword = Encryptor.Decrypt(kestrel.CertPassword);
                    }
                    catch (Exception)
                    {
                        certPassword = kestrel.CertPassword;
                    }

                    options.Listen(IPAddress.Loopback, kestrel.Port,
                        listenOptions => { listenOptions.UseHttps(kestrel.CertFileName, certPassword); });
                }
            });
        }
    }
}
