/*
 * Sets up the service host at start-up. ConfigureServices builds the auth settings and caches them
 * in CacheHelper together with other start-up flags. It may then launch a delayed database
 * upgrade, fetch the security properties, and choose the authentication schemes from them. Auth
 * settings come from the config file, the database or defaults, while security properties come
 * from the cloud-mode rule, the cached auth settings, or a remote server tried over http and then
 * https. GetSecurityPropertiesOnStart reads the auth settings that ConfigureServices caches just
 * before calling it, so that order must be kept. Configure then builds the request pipeline and
 * schedules jobs once the host has started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.CookiePolicy;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Rewrite;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using NLog;
using AuditService.Client;
using BravaTia.Auth;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.DTOs.Mappings;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using Swashbuckle.AspNetCore.SwaggerUI;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service
{
    public class Startup
    {
        /// <summary>
        /// Static, and reassigned by every constructor call, with NLog configured according to
        /// SaasMode from a freshly read app config.
        /// </summary>
        private static NLog.Logger _logger;
        private readonly IHttpApiWorker _httpApiWorker;
        private readonly IConfigWorker _configWorker;
        private readonly IUpgradeService _upgradeService;
        /// <summary>
        /// Wait of 60 × 1000 = 60,000 ms, one minute, before the background database upgrade
        /// begins.
        /// </summary>
        private const int DelayMsForDbUpgrade = 60 * 1000;
        
        public Startup(IConfiguration configuration, IHttpApiWorker httpApiWorker, IConfigWorker configWorker, IUpgradeService upgradeService)
        {
            // The constructor, ConfigureServices and Configure each build their own app config
            // from the config path instead of sharing one instance.
            var appConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
            _logger = LogHelper.ConfigureNLog(appConfig.SaasMode).GetCurrentClassLogger();
            Configuration = configuration;
            _httpApiWorker = httpApiWorker;
            _configWorker = configWorker;
            _upgradeService = upgradeService;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Decides in order: cloud mode is always secure with an empty URL; an approved service
        /// with UseDsConnector set takes the cached auth settings; an unapproved service runs
        /// non-secure; otherwise the properties are fetched from the remote server, retried over
        /// https, and finally taken from the cached auth settings.
        /// </summary>
        public async Task<SecurityUrlResponse> GetSecurityPropertiesOnStart(bool cloudMode, LdapServiceAppConfig appConfig)
        {
            if (cloudMode)
            {
                return new SecurityUrlResponse()
                {
                    SecurityUrl = "",
                    UseSecurity = true
                };
            }
            
            var configFactory = new LdapServiceConfigFactory();
            var config = configFactory.Config;
            if (config.LdapServiceApproved && appConfig.UseDsConnector)
            {
                // Depends on ConfigureServices having cached DssAuthSettings first; if that entry
                // is missing or of another type, a default AuthSettings is used.
                var authSettings = CacheHelper.GetObjectFromCache(CacheHelper.DssAuthSettings) as AuthSettings ?? new AuthSettings();
                return new SecurityUrlResponse()
                {
                    SecurityUrl = authSettings.Authority,
                    UseSecurity = Convert.ToBoolean(authSettings.EnableSecurity)
                };
            }

            if (!config.LdapServiceApproved)
            {
                _logger.Warn("DSS is not approved yet in JALDEREN, so will work in non-secure mode on this stage");
                return new SecurityUrlResponse()
                {
                    SecurityUrl = "",
                    UseSecurity = false
                };
            }
            var securityPropertiesUrl = $"{config.JalderenServiceHost}:{config.JalderenServicePort}{appConfig.GetSecurityPropertiesUrl}";
            _logger.Info("Getting security properties from JALDEREN on start...");
            try
            {
                var securityProperties = await _httpApiWorker.GetSecurityPropertiesAsync(securityPropertiesUrl);
                _logger.Info($"Got security properties from JALDEREN on start ({securityPropertiesUrl}), secure mode = {securityProperties.UseSecurity}");
                return securityProperties;
            }
            catch (Exception exc)
            {
                try
                {
                    _logger.Warn(exc, $"Was not able to get security properties from JALDEREN server ({securityPropertiesUrl}), will try same address but with https");
                    var newHostAddress = "https" + config.JalderenServiceHost.Substring(config.JalderenServiceHost.IndexOf("://", StringComparison.InvariantCulture));
                    securityPropertiesUrl = $"{newHostAddress}:{config.JalderenServicePort}{appConfig.GetSecurityPropertiesUrl}";
                    var securityProperties = await _httpApiWorker.GetSecurityPropertiesAsync(securityPropertiesUrl);
                    _logger.Info($"Got security properties from JALDEREN on start via https ({securityPropertiesUrl}), secure mode = {securityProperties.UseSecurity}");
                    // The https host is written back to the config file only after a successful
                    // call, so the factory reads it on later starts.
                    config.JalderenServiceHost = newHostAddress;
                    await configFactory.WriteConfigFileAsync(config, false);
                    _logger.Info($"Saved new JalderenServiceHost ({newHostAddress}) in config file");
                    return securityProperties;
                }
                catch (Exception e)
                {
                    _logger.Warn(e, $"Was not able to get security properties from JALDEREN server, even with https ({securityPropertiesUrl}), DSS will use settings from local Auth section");
                    //those settings to be used till service restart (need this to show all Settings to user)
                    CacheHelper.SaveObjectToCache(CacheHelper.DssTookSecurityProperties, true);
                    var authSettings = CacheHelper.GetObjectFromCache(CacheHelper.DssAuthSettings) as AuthSettings ?? new AuthSettings();
                    return new SecurityUrlResponse()
                    {
                        SecurityUrl = authSettings.Authority,
                        UseSecurity = Convert.ToBoolean(authSettings.EnableSecurity)
                    };
                }
            }
        }

        /// <summary>
        /// Copies the Auth section values of the config file into a new AuthSettings; nothing is
        /// read from the database.
        /// </summary>
        private AuthSettings SetAuthSettingsFromConfigFile(LdapServiceAppConfig appConfig)
        {
            var authSettings = new AuthSettings()
            {
                Authority = appConfig.AuthAuthority,
                ClientScope = appConfig.AuthScope,
                Audience = appConfig.AuthAudience,
                ClientId = appConfig.AuthClientId,
                ClientSecret = appConfig.AuthClientSecret,
                TokenEndpoint = appConfig.AuthTokenEndpoint,
                EnableSecurity = Convert.ToBoolean(appConfig.AuthEnableSecurity)
            };

            return authSettings;
        }

        /// <summary>
        /// Fire-and-forget: the caller returns at once, while the task waits DelayMsForDbUpgrade
        /// and then runs the upgrade with database settings read from the config file at that
        /// moment; any failure is only logged.
        /// </summary>
        private void RunDelayedDbUpgrade()
        {
            _logger.Debug("DelayedDbUpgrade started...");
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(DelayMsForDbUpgrade);
                    var configFactory = new LdapServiceConfigFactory();
                    var config = configFactory.Config;
                    var dbSettings = new LdapServiceDbConfigDto()
                    {
                        DbName = config.DbName,
                        DbType = config.DbType,
                        DbServer = config.DbServer,
                        DbPort = config.DbPort,
                        DbUser = config.DbUser,
                        DbPassword = config.DbPassword,
                        AllowMySqlNoneSsl = config.AllowMySqlNoneSsl,
                        EncryptedConnectionSql = config.EncryptedConnectionSql,
                        TrustServerCertificate = config.TrustServerCertificate
                    };

                    // The upgrade service receives the name of the assembly that holds Startup,
                    // with an empty string and false as its other arguments.
                    var assemblyName = GetType().Assembly.GetName();
                    var result = await _upgradeService.ProcessUpgradeAsync(assemblyName, dbSettings, "", false);
                    
                    _logger.Debug("DelayedDbUpgrade finished");
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Error occurred in delayed task while trying to execute Db Upgrade");
                }
            });
        }

        /// <summary>
        /// SaaS mode reads the config file. Otherwise an approved service uses the config-file Auth
        /// section when it exists (and schedules moving it to the database), else the database
        /// entry, else defaults. An unapproved service gets defaults, and any exception falls back
        /// to the config file if the section exists, or to defaults.
        /// </summary>
        private AuthSettings InitAuthSettings(LdapServiceAppConfig appConfig)
        {
            _logger.Debug("InitAuthSettings started...");
            AuthSettings authSettings;
            if (appConfig.SaasMode)
            {
                authSettings = SetAuthSettingsFromConfigFile(appConfig);
            }
            else
            {
                try
                {
                    var lsConfig = new LdapServiceConfigFactory();
                    var config = lsConfig.Config;
                    if (config.LdapServiceApproved)
                    {
                        if (appConfig.AuthSectionExists())//we will move auth section to DB here from config
                        {
                            var settings = SetAuthSettingsFromConfigFile(appConfig);
                            _logger.Debug("Defined service approved and Auth section presented in config file, will start delayed task for saving in DB...");
                            
                            //run delayed task that saves AuthSettings
                            Task.Run(async () =>
                            {
                                try
                                {
                                    // Runs in the background after Utils.DelayMsForSavingAuthInDb;
                                    // exceptions here stay inside this task and never reach the
                                    // outer catch, and InitAuthSettings has long since returned.
                                    await Task.Delay(Utils.DelayMsForSavingAuthInDb);
                                    var authJson = JsonConvert.SerializeObject(settings);
                                    var configSetting = new ConfigSettings
                                    {
                                        ConfigName = Utils.AuthJsonConfigName,
                                        ConfigVal = authJson
                                    };
                                    // Blocks this background thread until the save finishes; the
                                    // config file is cleared only after a successful save, so a
                                    // failed save leaves the section in place.
                                    _configWorker.SaveConfigSettingAsync(configSetting).GetAwaiter().GetResult();
                                    _logger.Debug("Auth section moved to DB");
                                    if (appConfig.AuthSectionExists())
                                    {
                                        Utils.SetAuthSectionNullInConfigFile();
                                    }
                                    _logger.Debug("Auth section removed from config file");
                                }
                                catch (Exception e)
                                {
                                    _logger.Error(e, "Error occurred in delayed task while trying to save auth section in DB");
                                }
                            });
                            
                            // The config-file values are returned at once, without waiting for the
                            // database save.
                            authSettings = settings;
                        }
                        else
                        {
                            // Blocks start-up on the database read; when no entry exists under
                            // this name, default settings are used.
                            var configSettings = _configWorker.GetConfigSettingByNameAsync(Utils.AuthJsonConfigName).GetAwaiter().GetResult();
                            if (configSettings != null)
                            {
                                authSettings = JsonConvert.DeserializeObject<AuthSettings>(configSettings.ConfigVal);
                                _logger.Debug("Auth section will be used from DB");
                            }
                            else
                            {
                                authSettings = new AuthSettings();
                            }
                        }
                    }
                    else
                    {
                        authSettings = new AuthSettings();
                    }
                }
                catch (Exception e)
                {
                    var usedAuthSettings = appConfig.AuthSectionExists() ? " from config file" : " by default";
                    _logger.Error(e, $"Was not able to get Auth section from DB, will initiate Auth section {usedAuthSettings}.");
                    // The same AuthSectionExists check chooses both the log wording and the
                    // settings source.
                    authSettings = appConfig.AuthSectionExists() ? SetAuthSettingsFromConfigFile(appConfig) : new AuthSettings();
                }
            }
            _logger.Debug("InitAuthSettings finished");
            return authSettings;
        }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors();
            var appConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
            CacheHelper.SaveObjectToCache(CacheHelper.DssTookSecurityProperties, true);
            CacheHelper.SaveObjectToCache(CacheHelper.DssCloudModeKey, appConfig.SaasMode);
            // Seeded with the time 30 days before start-up.
            CacheHelper.SaveObjectToCache(CacheHelper.ActiveUsersRefreshDateKey, DateTime.Now.AddDays(-30));
            var authSettings = InitAuthSettings(appConfig);
            // Must be cached before GetSecurityPropertiesOnStart runs, because two of its branches
            // read this entry.
            CacheHelper.SaveObjectToCache(CacheHelper.DssAuthSettings, authSettings);
            
            // The delayed upgrade is never started in SaaS mode.
            if (!appConfig.SaasMode && appConfig.RunDelayedDbUpgrade)
            {
                RunDelayedDbUpgrade();
            }
            
            // Blocks ConfigureServices until the remote lookup and any https retry finish.
            var securityProperties = GetSecurityPropertiesOnStart(appConfig.SaasMode, appConfig).GetAwaiter().GetResult();
            if (securityProperties != null)
            {
                securityProperties.UseDsConnector = appConfig.UseDsConnector;
            }
            CacheHelper.SaveObjectToCache(CacheHelper.DssSecurityPropertiesKey, securityProperties);
            // && binds tighter than ||, so SaaS mode, or non-null properties with UseSecurity set,
            // takes the secured path; everything else gets ConfigureAuthentication.
            if (appConfig.SaasMode || securityProperties != null && securityProperties.UseSecurity)
            {
                services.AddJalderenAuthentication(authSettings);

                if (!appConfig.SaasMode)
                {
                    // On-premise with security on, the "onPremise" scheme is added next to the
                    // Jalderen authentication.
                    services.AddAuthentication()
                        .AddScheme<OnPremiseAuthenticationOptions, OnPremiseAuthenticationHandler>(
                            "onPremise",
                            c => { });
                }
                else
                {
                    // In SaaS mode the "saas" scheme is added next to the Jalderen authentication.
                    services.AddAuthentication()
                        .AddScheme<SaasAuthenticationOptions, SaasAuthenticationHandler>(
                            "saas",
                            c => { });
                }
            }
            else
            {
                ConfigureAuthentication(services);
            }


            services.Configure<CookiePolicyOptions>(options =>
            {
                // This lambda determines whether user consent for non-essential cookies is needed for a given request.
                options.CheckConsentNeeded = context => true;
                // None as the minimum leaves each cookie's own SameSite setting unchanged.
                options.MinimumSameSitePolicy = SameSiteMode.None;
            });


            services.AddControllers().AddNewtonsoftJson(
                option =>
                {
                    // Dates are serialized in this fixed pattern with quoted literal separators
                    // instead of the serializer's default.
                    option.SerializerSettings.DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ssZ";
                });

            // Each call scans the assembly of the given type for mapping profiles.
            services.AddAutoMapper(typeof(SyncDefMapping));
            services.AddAutoMapper(typeof(ExternalVendorsObjectsMapping));

            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo {Title = "BravaTia.Ldap.Service", Version = "v1"});
                
                // Two header-based API-key schemes, "Bearer" and "saas", are described, and each
                // is added as a global requirement so the UI offers both.
                c.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
                {
                    Description = "JWT Authorization header using the Bearer scheme. \\r\\n\\r\\n \r\n" +
                                  "                      Enter 'Bearer' [space] and then your token in the text input below.\r\n" +
                                  "                                  \\r\\n\\r\\nExample: 'Bearer 12345abcdef'",
                    Name = "Authorization",
                    In = ParameterLocation.Header,
                    Type = SecuritySchemeType.ApiKey,
                    Scheme = "Bearer"
                });
                c.AddSecurityRequirement(new OpenApiSecurityRequirement()
                {
                    {
                        new OpenApiSecurityScheme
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
                
                c.AddSecurityDefinition("saas", new OpenApiSecurityScheme
                {
                    Description =
                        "Enter 'saas' [space] and then your token in the text input below.\r\n" +
                        "                                  \\r\\n\\r\\nExample: 'saas 12345abcdef'",
                    Name = "Authorization",
                    In = ParameterLocation.Header,
                    Type = SecuritySchemeType.ApiKey,
                    Scheme = "saas"
                });
                c.AddSecurityRequirement(new OpenApiSecurityRequirement()
                {
                    {
                        new OpenApiSecurityScheme
                        {
                            Scheme = "saas",
                            Name = "Authorization",
                            In = ParameterLocation.Header,
                            Type = SecuritySchemeType.ApiKey,
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "saas"
                            }
                        },
                        new List<string>()
                    }
                });
                // The XML documentation file is looked up next to the application binaries.
                var xmlFile = Path.Combine(AppContext.BaseDirectory, "BravaTia.Ldap.Service.xml");
                c.IncludeXmlComments(xmlFile);
                
            });
            services.AddBravaTiaAudit(Configuration);
        }

        private void ConfigureAuthentication(IServiceCollection services)
        {
            // Non-secure path: "Bearer" becomes the default scheme, with the "onPremise" handler
            // registered alongside it.
            services.AddAuthentication("Bearer")
                .AddScheme<OnPremiseAuthenticationOptions, OnPremiseAuthenticationHandler>(
                    "onPremise",
                    c => { })
                .AddJwtBearer(x =>
                {
                    // This delegate runs when the JWT options are first built, not during
                    // ConfigureServices. It reads AuthSecret from the host configuration and uses
                    // its ASCII bytes as the symmetric signing key; only the signing key is
                    // validated, not the issuer or audience.
                    var config = LdapServiceAppConfig.MakeByConfig(Configuration);
                    var key = Encoding.ASCII.GetBytes(config.AuthSecret);
                    x.RequireHttpsMetadata = false;
                    x.SaveToken = true;
                    x.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuerSigningKey = true,
                        IssuerSigningKey = new SymmetricSecurityKey(key),
                        ValidateIssuer = false,
                        ValidateAudience = false
                    };
                });
        }
        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, ILdapServiceAppConfig config, IScheduledJobsWorker schedulerWorker, 
            IHostApplicationLifetime lifetime, IVersionWorker versionWorker)
        {
            // Development shows full exception pages; other environments send errors to
            // /Home/Error and add HSTS.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
                app.UseHsts();
            }

            if (config.UseHttpsRedirection)
            {
                app.UseHttpsRedirection();
            }

            app.UseStaticFiles();
            app.UseCookiePolicy();
            app.UseCors(x => x.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader());
            // Authentication runs before routing and authorization after it, because
            // endpoint-aware authorization needs the routed endpoint.
            app.UseAuthentication();
            app.UseRouting();
            app.UseAuthorization();
            var appConfig = new LdapServiceAppConfig(new LdapServiceConfigPath());
            if (appConfig.SaasMode)
            {
                // Only SaaS mode adds this middleware, between authorization and the endpoints.
                app.UseRequestInformation();
            }
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });

            app.UseSwagger();
            app.UseSwaggerUI(c =>
            {
                c.RoutePrefix = "swagger"; 
                c.SwaggerEndpoint("/swagger/v1/swagger.json", "My API V1"); 
                c.DisplayRequestDuration();
            });
            // Must precede the second UseStaticFiles so that a directory request is rewritten to
            // index.html and then served.
            app.UseDefaultFiles(new DefaultFilesOptions
            {
                DefaultFileNames = new List<string> { "index.html" }
            });
            app.UseStaticFiles();

            var options = new RewriteOptions()
                .AddRedirect("^(?!/?api).+$", "index.html");

            app.UseRewriter(options);
            // ScheduleJobs is called once the host signals it has started, not while the pipeline
            // is being built.
            lifetime.ApplicationStarted.Register(schedulerWorker.ScheduleJobs);
        }
        
    }
}
