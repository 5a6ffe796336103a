/*
 * Starts the agent on Windows or Linux by priming the cache with startup markers, loading and
 * checking the agent config, fetching security properties unless in cloud mode, scheduling Quartz
 * monitoring jobs by registration status, and finally building and running an ASP.NET Core web
 * host. RunMonitoring is awaited synchronously before the host is built, so security settings are
 * cached and jobs are scheduled before any HTTP request can arrive. Startup wires MVC, cookie
 * policy and configuration singletons into that host. Program's static fields are process-wide
 * state: a concurrent queue of keyed job contexts, lists of current jobs and of paths and domains
 * to check, and the parallelism flag.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpsPolicy;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Agent.Models.Interface;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Xml.Serialization;
using NLog;
using NLog.Web;
using BravaTia.Ldap.Agent.Jobs;
using BravaTia.Ldap.Models.Response;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace BravaTia.Ldap.Agent
{
    public class Program
    {
        /// <summary>
        /// Assigned in the static constructor, so it is ready before Main and every other static
        /// member runs.
        /// </summary>
        public static readonly Logger Logger;

        static Program()
        {
            Logger = AgentHelper.GetDefaultLogger();
        }

        /// <summary>
        /// A concurrent queue, so Quartz job threads can enqueue and dequeue string-keyed execution
        /// contexts without an external lock.
        /// </summary>
        public static ConcurrentQueue<KeyValuePair<string, IJobExecutionContext>> LdapSyncJobsQueue = new ConcurrentQueue<KeyValuePair<string, IJobExecutionContext>>();

        public static List<CurrentJob> CurrentJobsList = new List<CurrentJob>();

        /// <summary>
        /// Set at startup from the config's nullable AllowParallel, with null read as false.
        /// </summary>
        public static bool AllowParallel;

        public static List<string> CheckPathQueue = new List<string>();

        public static List<string> CheckDomainQueue = new List<string>();

        /// <summary>
        /// The two platform checks are independent ifs; on any other OS only the version line is
        /// logged. Exceptions are logged and not rethrown, so the process exits normally.
        /// </summary>
        public static void Main(string[] args)
        {
            try
            {
                Logger.Info($"Start BravaTia.Ldap.Agent, version {Assembly.GetExecutingAssembly().GetName().Version}");
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    RunWindows(args);
                }
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    RunLinux(args);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in Main method of Ldap Agent.");
            }
        }

        /// <summary>
        /// Builds its own AgentConfigApp from the config root only to log the mode; it is separate
        /// from the config factory loaded afterwards.
        /// </summary>
        private static void LogRunningMode()
        {
            var config = Common.Utils.GetConfigRoot();
            var confObj = new AgentConfigApp(config);
            Logger.Info(confObj.CloudMode ? "BravaTia.Ldap.Agent runs in cloud mode" : "BravaTia.Ldap.Agent runs in on-premise mode");
        }

        private static void RunWindows(string[] args)
        {
            try
            {
                Logger.Info("Start BravaTia.Ldap.Agent on Windows Platform");

                // The cache must exist before these writes and before
                // GetSecurityPropertiesOnStart, which may overwrite the security flag.
                CacheHelper.InitCache();
                // Starts as true; GetSecurityPropertiesOnStart resets it to false if the security
                // fetch fails.
                CacheHelper.SaveObjectToCache(CacheHelper.DsaTookSecurityProperties, true);
                // Backdated 30 days, so a start at 10:00 on day D stores 10:00 on day D minus 30.
                CacheHelper.SaveObjectToCache("FullSyncsLogLastTime", DateTime.Now.AddDays(-30));
                CacheHelper.SaveObjectToCache(CacheHelper.DsaLastDateJobsClear, DateTime.Now);

                // Runs as a Windows service unless a debugger is attached or "--console" is
                // passed, e.g. "agent.exe --console" runs in the console.
                bool isService = !(Debugger.IsAttached || args.Contains("--console"));

                if (isService)
                {
                    // Moves the working directory to the executable's folder so relative paths
                    // resolve there when running as a service.
                    var pathToExe = Process.GetCurrentProcess().MainModule.FileName;
                    var pathToContentRoot = Path.GetDirectoryName(pathToExe);
                    Directory.SetCurrentDirectory(pathToContentRoot);
                }

                IWebHostBuilder webHostBuilder;
                IWebHost webHost;

                LogRunningMode();

                var configFactory = new LdapAgentConfigFactory();
                configFactory.ReloadConfig();

                // On a config load error the method logs and returns, so no jobs are scheduled and
                // no web host starts.
                if (configFactory.ErrorData.HasError)
                {
                    Logger.Error(new Exception(configFactory.ErrorData.ErrorMessage), "Error load BravaTia.Ldap.Agent");
                    return;
                }

                AllowParallel = configFactory.Config.AllowParallel ?? false;

                SerializeWorker.BackupConfigFile();
                // Wait blocks until security properties are cached and jobs scheduled; a failure
                // surfaces as an AggregateException caught below.
                Task.Run(() => RunMonitoring(configFactory.Config)).Wait();

                // "--console" is removed because it is only meant for the service decision, not
                // for the host.
                webHostBuilder = CreateWebHostBuilder(args.Where(arg => arg != "--console").ToArray(), configFactory);
                webHost = webHostBuilder.Build();

                if (isService)
                {
                    webHost.RunAsCustomService();
                }
                else
                {
                    webHost.Run();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in RunWindows method of Ldap Agent, while trying to run on Windows Platform");
            }
        }

        /// <summary>
        /// Same sequence as RunWindows without service detection or directory change; the host
        /// always runs in the foreground.
        /// </summary>
        private static void RunLinux(string[] args)
        {
            try
            {
                Logger.Info("Start BravaTia.Ldap.Agent on Linux Platform");

                CacheHelper.InitCache();
                CacheHelper.SaveObjectToCache(CacheHelper.DsaTookSecurityProperties, true);
                CacheHelper.SaveObjectToCache("FullSyncsLogLastTime", DateTime.Now.AddDays(-30));
                CacheHelper.SaveObjectToCache(CacheHelper.DsaLastDateJobsClear, DateTime.Now);

                LogRunningMode();

                var configFactory = new LdapAgentConfigFactory();
                configFactory.ReloadConfig();

                if (configFactory.ErrorData.HasError)
                {
                    Logger.Error(new Exception(configFactory.ErrorData.ErrorMessage), "Error load BravaTia.Ldap.Agent");
                    return;
                }

                AllowParallel = configFactory.Config.AllowParallel ?? false;

                SerializeWorker.BackupConfigFile();
                Task.Run(() => RunMonitoring(configFactory.Config)).Wait();

                var webHostBuilder = CreateWebHostBuilder(args, configFactory);
                var webHost = webHostBuilder.Build();
                webHost.Run();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error in RunLinux method of Ldap Agent, while trying to run on Linux Platform");
            }
        }

        /// <summary>
        /// Cloud mode returns UseSecurity true with an empty URL and makes no HTTP call. Otherwise
        /// it asks HttpHelper; on any exception it logs a warning, records the failure in the cache
        /// flag, and returns UseSecurity false so startup continues in non-secure mode.
        /// </summary>
        public static async Task<SecurityUrlResponse> GetSecurityPropertiesOnStart(
               LdapAgentConfig agentConfig,
               AgentConfigApp confObj
            )
        {
            if (confObj.CloudMode)
            {
                return new SecurityUrlResponse
                {
                    SecurityUrl = "",
                    UseSecurity = true
                };
            }

            Logger.Info("Getting security properties from DSS on start...");
            var httpHelper = new HttpHelper();

            try
            {
                var response = await httpHelper.GetSecurityPropertiesAsync(
                    agentConfig,
                    confObj,
                    Logger);

                Logger.Info($"Got security properties from DSS on start, secure mode = {response.UseSecurity}");

                return response;
            }
            catch (Exception e)
            {
                Logger.Warn(e.InnerException, "Unable to get security properties from DSS, DSA will start in non-secure mode");
                CacheHelper.SaveObjectToCache(CacheHelper.DsaTookSecurityProperties, false);

                return new SecurityUrlResponse
                {
                    SecurityUrl = "",
                    UseSecurity = false
                };
            }
        }

        /// <summary>
        /// The security response is cached before any job is scheduled. Config monitoring is always
        /// scheduled; registration only for an Unregistered agent with connection data;
        /// sync-definition, sync-now and LDAP check jobs only when Registered. Any other status
        /// gets config monitoring alone.
        /// </summary>
        public static async Task RunMonitoring(LdapAgentConfig agentConfig)
        {
            var config = Common.Utils.GetConfigRoot();
            var confObj = new AgentConfigApp(config);

            var securityResponse = await GetSecurityPropertiesOnStart(agentConfig, confObj);

            CacheHelper.SaveObjectToCache(CacheHelper.DsaSecurityPropertiesKey, securityResponse);

            await ScheduleConfigMonitoring(config, agentConfig);

            if (agentConfig.Status == AgentStatus.Unregistered && AgentHelper.HasConnectionData(agentConfig, Logger))
            {
                await ScheduleRegistrationJob(config, agentConfig);
            }

            if (agentConfig.Status == AgentStatus.Registered)
            {
                await ScheduleSyncDefMonitoring(config, agentConfig);
                await ScheduleSyncNowMonitoringJob(config, agentConfig);
                await ScheduleLdapCheckJob(config, agentConfig);
            }
        }

        /// <summary>
        /// A private ServiceCollection lets the job factory build AgentConfigMonitorJob with an
        /// IHttpHelper. The scheduler is started, then the job is added carrying the agent config,
        /// config root and logger in its data map.
        /// </summary>
        public static async Task ScheduleConfigMonitoring(
                IConfigurationRoot config,
                LdapAgentConfig agentConfig
            )
        {
            var sched = await JobsSchedulingLogic.GetScheduler("ScheduleConfigMonitoring");

            var servCollection = new ServiceCollection();
            servCollection.AddTransient<AgentConfigMonitorJob>();
            servCollection.AddTransient<IHttpHelper, HttpHelper>();
            var provider = servCollection.BuildServiceProvider();
            sched.JobFactory = new AgentConfigJobFactory(provider);


            await sched.Start();

            var jobConfigName = "MonitorConfigJob";
            var jobConfigGroup = "GroupConf";
            var jobConfigData = new JobDataMap();
            jobConfigData.Put("lcConfigObj", agentConfig);
            jobConfigData.Put("config", config);
            jobConfigData.Put("logger", Logger);
            var jobConfig = JobBuilder.Create<AgentConfigMonitorJob>()
              .WithIdentity(jobConfigName, jobConfigGroup)
              .UsingJobData(jobConfigData)
              .Build();

            var triggerConfig = TriggerBuilder.Create()
                .WithIdentity(jobConfigName + "Trigger", jobConfigGroup)
                .StartNow()
                .WithSimpleSchedule(x =>
                    x.WithIntervalInSeconds(agentConfig.RequestIntervalSec)
                    .RepeatForever())
                .Build();

            await sched.ScheduleJob(jobConfig, triggerConfig);

            Logger.Info("job " + jobConfigName + " scheduled");
        }

        public static async Task ScheduleRegistrationJob(
               IConfigurationRoot config,
               LdapAgentConfig agentConfig
            )
        {
            // Thin wrapper that passes the shared static Logger to JobsSchedulingLogic.
            await JobsSchedulingLogic.ScheduleRegistrationJob(config, agentConfig, Logger);
        }

        public static async Task ScheduleLdapCheckJob(
               IConfigurationRoot config,
               LdapAgentConfig agentConfig
            )
        {
            await JobsSchedulingLogic.ScheduleLdapCheckJob(config, agentConfig, Logger);
        }

        /// <summary>
        /// Returns the task directly instead of awaiting it, unlike its sibling wrappers.
        /// </summary>
        public static Task ScheduleSyncNowMonitoringJob(
                IConfigurationRoot config,
                LdapAgentConfig agentConfig
            )
        {
            return JobsSchedulingLogic.ScheduleSyncNowMonitoringJob(config, agentConfig, Logger);
        }

        /// <summary>
        /// Follows the same pattern as ScheduleConfigMonitoring, but its data map holds only the
        /// config root and logger, not the agent config.
        /// </summary>
        public static async Task ScheduleSyncDefMonitoring(
                IConfigurationRoot config,
                LdapAgentConfig agentConfig
            )
        {
            var scheduler = await JobsSchedulingLogic.GetScheduler("SchedulerSyncDefMonitoring");

            var servCollection = new ServiceCollection();
            servCollection.AddTransient<SyncDefMonitorJob>();
            servCollection.AddTransient<IHttpHelper, HttpHelper>();
            var provider = servCollection.BuildServiceProvider();
            scheduler.JobFactory = new SyncDefJobFactory(provider);

            await scheduler.Start();

            var jobSyncDefName = "MonitorSyncDefsJob";
            var jobSyncDefGroup = "GroupSyncDefs";
            var jobSyncDefData = new JobDataMap();
            jobSyncDefData.Put("config", config);
            jobSyncDefData.Put("logger", Logger);
            IJobDetail jobSyncDef = JobBuilder.Create<SyncDefMonitorJob>()
              .WithIdentity(jobSyncDefName, jobSyncDefGroup)
              .UsingJobData(jobSyncDefData)
              .Build();

            ITrigger triggerSyncDef = TriggerBuilder.Create()
                .WithIdentity(jobSyncDefName + "Trigger", jobSyncDefGroup)
                .StartNow()
                .WithSimpleSchedule(x =>
                    x.WithIntervalInSeconds(agentConfig.RequestIntervalSec)
                    .RepeatForever())
                .Build();


            // Deleting an existing job with the same key first lets a repeated call replace the
            // job and its trigger rather than collide on the key.
            if (await scheduler.CheckExists(new JobKey(jobSyncDefName, jobSyncDefGroup)))
            {
                await scheduler.DeleteJob(new JobKey(jobSyncDefName, jobSyncDefGroup));
            }

            await scheduler.ScheduleJob(jobSyncDef, triggerSyncDef);

            Logger.Info("job " + jobSyncDefName + " scheduled");
        }

        /// <summary>
        /// Default host builder over the given args, using Startup, with Kestrel configured from
        /// the loaded config factory.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args, LdapAgentConfigFactory configFactory) =>
            WebHost.CreateDefaultBuilder(args)
                .UseStartup<Startup>()
                .ConfigureKestrel(configFactory);
    }

    /// <summary>
    /// Host configuration class found by UseStartup; ASP.NET Core calls ConfigureServices before
    /// Configure.
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.Configure<CookiePolicyOptions>(options =>
            {
                // Consent is required for every request, and SameSite None is the lowest policy
                // cookies may declare.
                options.CheckConsentNeeded = context => true;
                options.MinimumSameSitePolicy = SameSiteMode.None;
            });

            // Endpoint routing is disabled so the UseMvc route table in Configure is used.
            services.AddMvc(option => option.EnableEndpointRouting = false).SetCompatibilityVersion(CompatibilityVersion.Version_2_2);
            AddConfig(services);
        }

        /// <summary>
        /// Registers the configuration root and LdapAgentAppConfig as singletons;
        /// LdapAgentAppConfig is then injected into Configure.
        /// </summary>
        private void AddConfig(IServiceCollection services)
        {
            services.AddSingleton<IConfiguration>(Configuration);
            services.AddSingleton<LdapAgentAppConfig>();
            services.AddSingleton<ILdapAgentConfigFactory, LdapAgentConfigFactory>();
        }

        /// <summary>
        /// Development shows the detailed error page; other environments route errors to
        /// /Home/Error and add HSTS. HTTPS redirection is added only when the app config enables
        /// it.
        /// </summary>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env, LdapAgentAppConfig config)
        {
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

            app.UseMvc(routes =>
            {
                // Unmatched parts fall back to HomeController.Index, so "/" reaches Index and
                // "/Home/Error" reaches the error action.
                routes.MapRoute(
                   name: "default",
                   template: "{controller=Home}/{action=Index}/{id?}");
            });
        }
    }

    public static class WebHostServiceExtensions
    {
        /// <summary>
        /// Wraps the host in LdapAgentService and hands it to ServiceBase.Run, which blocks until
        /// the service stops.
        /// </summary>
        public static void RunAsCustomService(this IWebHost host)
        {
            var webHostService = new LdapAgentService(host);
            ServiceBase.Run(webHostService);
        }
    }
}
