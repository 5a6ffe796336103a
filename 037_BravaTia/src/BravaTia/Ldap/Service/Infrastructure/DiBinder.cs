/*
 * Registers the LDAP service's dependencies in the ASP.NET Core container in a single static pass
 * that Bind drives. Bind first adds the config path as a singleton, then registers logging and
 * configuration, workers, data access, validators, hosted background services and job classes.
 * Most types are scoped, so one instance lives per request or per explicitly created scope. The
 * config path, the HTTP context accessor and the configuration types are singletons. Nothing is
 * resolved from the container here. The order of calls matters where one service type is
 * registered more than once, because the last registration wins for a single resolve.
 */
using System;
using AuditService.Client;
using AutoMapper;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.DbTools;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.BackgroundServices;
using BravaTia.Ldap.Service.Jobs;
using BravaTia.Ldap.Service.Validators;
using BravaTia.Ldap.Service.Validators.Agents;
using BravaTia.Ldap.Service.Validators.Config;
using BravaTia.Ldap.Service.Validators.Domains;
using BravaTia.Ldap.Service.Validators.LdapEntities;
using BravaTia.Ldap.Service.Validators.SyncDefinitions;
using BravaTia.Ldap.Service.Validators.SyncNow;
using BravaTia.Ldap.Service.Workers;
using BravaTia.Microservices.Interfaces;

namespace BravaTia.Ldap.Service.Infrastructure
{
    public static class DiBinder
    {
        /// <summary>
        /// configPath is registered as an instance. Constructors that take LdapServiceConfigPath,
        /// such as the config factory's, therefore receive this same object.
        /// </summary>
        public static void Bind(IServiceCollection services, LdapServiceConfigPath configPath)
        {
            // General
            services.AddSingleton(configPath);

            //Persistence
            services.AddScoped<SessionFactoryBuilder>();

            // Service request settings
            services.AddScoped<ILdapServiceRequestSettings, LdapServiceRequestSettings>();

            // A singleton works here because the accessor reaches the current request through
            // ambient async context instead of holding per-request state. Scoped services use it
            // to get the caller's HttpContext.
            services.AddSingleton<IHttpContextAccessor, HttpContextAccessor>();
            // The handlers are registered under the closed AuthenticationHandler<TOptions> base
            // types. A consumer must ask for exactly
            // AuthenticationHandler<SaasAuthenticationOptions> or
            // AuthenticationHandler<OnPremiseAuthenticationOptions>, because asking for the
            // concrete handler type will not resolve.
            services.AddScoped<AuthenticationHandler<SaasAuthenticationOptions>, SaasAuthenticationHandler>();
            services.AddScoped<AuthenticationHandler<OnPremiseAuthenticationOptions>, OnPremiseAuthenticationHandler>();

            // AddLog builds its own LdapServiceAppConfig from the path and reads the log level at
            // once. A changed level in the config file therefore takes effect only after a
            // restart.
            AddLog(services, configPath);
            AddConfig(services);
            AddLog(services, configPath);

            // Dal
            AddWorkers(services);
            AddDal(services);
            AddValidators(services);
            AddServices(services);
            // Job classes are registered by their concrete type, so they must be resolved by that
            // type, one instance per scope.
            services.AddScoped<ScanResultJob>();
            services.AddScoped<FailedSyncCleanupJob>();
            services.AddScoped<CleanupJob>();
            services.AddScoped<SassJobSchedulerConfigurationJob>();
            services.AddScoped<CreateResourcesJob>();
        }

        /// <summary>
        /// AddHostedService registers each class as an IHostedService. The host starts them in
        /// registration order and stops them in reverse order.
        /// </summary>
        private static void AddServices(IServiceCollection services)
        {
            // Background Services
            services.AddHostedService<ProductActivationService>();

            services.AddHostedService<AccountStatusHandlingService>();
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so a configured "Warning" yields LogLevel.Warning
        /// while "warning" fails to parse.
        /// </summary>
        private static void AddLog(IServiceCollection services, LdapServiceConfigPath ldapServiceConfigPath)
        {
            var logLevel = LogLevel.Debug;
            var ldapServiceAppConfig = new LdapServiceAppConfig(ldapServiceConfigPath);
            // When parsing fails the out value is overwritten with default(LogLevel), Trace,
            // rather than keeping Debug.
            Enum.TryParse(ldapServiceAppConfig.LogLevel, out logLevel);
            // AddLogging runs this lambda at registration time. ClearProviders removes any logger
            // providers added earlier, so NLog is the only sink. SetMinimumLevel then drops lower
            // levels, e.g. Information filters out Debug and Trace.
            services.AddLogging(loggingBuilder =>
            {
                // configure Logging with NLog
                loggingBuilder.ClearProviders();
                loggingBuilder.SetMinimumLevel(logLevel);
                loggingBuilder.AddNLog();
            });
        }

        /// <summary>
        /// Add configuration
        /// </summary>
        /// <param name="services"></param>
        private static void AddConfig(IServiceCollection services)
        {
            // These are registered by type, so the container constructs them and fills their
            // constructor parameters, including the LdapServiceConfigPath instance added in Bind.
            services.AddSingleton(typeof(ILdapServiceAppConfig), typeof(LdapServiceAppConfig));
            // The concrete and interface registrations are separate singletons. A consumer of
            // LdapServiceConfigFactory and a consumer of ILdapServiceConfigFactory get two
            // different instances, each with its own cached Config.
            services.AddSingleton(typeof(LdapServiceConfigFactory), typeof(LdapServiceConfigFactory));
            services.AddSingleton(typeof(ILdapServiceConfigFactory), typeof(LdapServiceConfigFactory));
        }

        /// <summary>
        /// Add workers
        /// </summary>
        /// <param name="services"></param>
        private static void AddWorkers(IServiceCollection services)
        {
            // Each worker interface maps to a scoped implementation, so services within one scope
            // share the same worker instance.
            services.AddScoped(typeof(IScheduledJobsWorker), typeof(ScheduledJobsWorker));
            services.AddScoped(typeof(IActiveUsersWorker), typeof(ActiveObjectsWorker));
            services.AddScoped(typeof(IJalderenApiWorker), typeof(JalderenApiWorker));
            services.AddScoped(typeof(IAgentConfigWorker), typeof(AgentConfigWorker));
            services.AddScoped(typeof(IAdminDomainWorker), typeof(AdminDomainWorker));
            services.AddScoped(typeof(IActiveUsersRefresh), typeof(ActiveObjectsRefresh));
            services.AddScoped(typeof(ISyncDefWorker), typeof(SyncDefWorker));
            services.AddScoped(typeof(ISyncJobWorker), typeof(SyncJobWorker));
            services.AddScoped(typeof(IAgentConfigWorker), typeof(AgentConfigWorker));
            services.AddScoped(typeof(IScanResultWorker), typeof(ScanResultWorker));
            services.AddScoped(typeof(IEntityWorker), typeof(EntityWorker));
            services.AddScoped(typeof(IScanResultProcessor), typeof(ScanResultProcessor));
            services.AddScoped(typeof(IScanResultJobWorker), typeof(ScanResultJobWorker));
            services.AddScoped(typeof(IJalderenEntityWorker), typeof(JalderenEntityWorker));
            services.AddScoped(typeof(ILdapCheckWorker), typeof(LdapCheckWorker));
            services.AddScoped(typeof(ISyncNowWorker), typeof(SyncNowWorker));
            services.AddScoped(typeof(ILdapServiceConfigWorker), typeof(LdapServiceConfigWorker));
            services.AddScoped(typeof(IUpgradeService), typeof(UpgradeService));
            services.AddScoped(typeof(IJalderenMigrationWorker), typeof(JalderenMigrationWorker));
            services.AddScoped(typeof(IVersionWorker), typeof(VersionWorker));
            services.AddScoped(typeof(IAnonymizeWorker), typeof(AnonymizeWorker));
            services.AddScoped(typeof(IDropdownValuesWorker), typeof(DropdownValuesWorker));
            services.AddScoped(typeof(IKafkaWorker), typeof(KafkaWorker));

            services.AddScoped(typeof(IHttpApiWorker), typeof(HttpApiWorker));
            //Microservicies
            services.AddScoped<IRequestProcessorWorker, ProductActivationRequestProcessorWorker>();
            services.AddScoped<IRequestProcessorWorker, AccountStatusChangedRequestProcessor>();
            services.AddScoped<IProductActivationWorker, ProductActivationWorker>();
            services.AddScoped<IAccountStatusChangedWorker, AccountStatusChangedWorker>();

            services.AddScoped<IAuthWorker, AuthWorker>();
            services.AddScoped<IConfigWorker, ConfigWorker>();
            services.AddScoped<IAuditWorker, AuditWorker>();
            services.AddScoped<INotificationWorker, NotificationWorker>();
        }

        /// <summary>
        /// Data-access classes and PersistenceConfigFactory are scoped, so every service within one
        /// request shares the same instance of each.
        /// </summary>
        private static void AddDal(IServiceCollection services)
        {
            services.AddScoped(typeof(IDalActiveObjects), typeof(DalActiveObjects));
            services.AddScoped(typeof(IDalDomains), typeof(DalDomains));
            services.AddScoped(typeof(IDalSyncDef), typeof(DalSyncDef));
            services.AddScoped(typeof(IDalSyncJob), typeof(DalSyncJob));
            services.AddScoped(typeof(IDalAgent), typeof(DalAgent));
            services.AddScoped(typeof(IDalEntity), typeof(DalEntity));
            services.AddScoped(typeof(IDalScanResult), typeof(DalScanResult));
            services.AddScoped(typeof(IDalLdapCheck), typeof(DalLdapCheck));
            services.AddScoped(typeof(IPersistenceConfigFactory), typeof(PersistenceConfigFactory));
            services.AddScoped(typeof(IDalVersion), typeof(DalVersion));
            services.AddScoped(typeof(IDalDropdownValues), typeof(DalDropdownValues));
            services.AddScoped(typeof(IDalConfig), typeof(DalConfig));
        }

        private static void AddValidators(IServiceCollection services)
        {
            // Validators are registered only as their own concrete type, so they must be injected
            // by that type rather than by an interface.
            services.AddScoped(typeof(CreateLdapDomainDtoValidator));
            services.AddScoped(typeof(LdapDomainDtoValidator));
            services.AddScoped(typeof(CreateAzureLdapDomainDtoValidator));
            services.AddScoped(typeof(CreateGoogleLdapDomainDtoValidator));
            services.AddScoped(typeof(OktaLdapDomainDtoValidator));
            services.AddScoped(typeof(CreateSyncDefDtoValidator));
            services.AddScoped(typeof(DomainValidator));
            services.AddScoped(typeof(SyncDefFilterDtoValidator));
            services.AddScoped(typeof(UpdateAgentValidator));
            services.AddScoped(typeof(UpdateLdapDomainDtoValidator));
            services.AddScoped(typeof(UpdateSyncValidator));
            services.AddScoped(typeof(AgentValidator));
            services.AddScoped(typeof(LdapEntitiesRequestFilterDtoValidator));
            services.AddScoped(typeof(LdapCheckValidator));
            services.AddScoped(typeof(CheckLdapDomainDtoValidator));
            services.AddScoped(typeof(DeleteAndResetSyncValidator));
            services.AddScoped(typeof(SyncNowValidatorForSyncDef));
            services.AddScoped(typeof(SyncNowValidatorForEntity));
            services.AddScoped(typeof(LdapServiceSaveGeneralConfigValidator));
            services.AddScoped(typeof(JalderenConnectionValidator));
            services.AddScoped(typeof(LdapServiceSaveDbConfigValidator));
            services.AddScoped(typeof(LdapCheckResponseValidator));
            services.AddScoped(typeof(DeleteLdapDomainValidator));
            services.AddScoped(typeof(CreateLdapAgentValidator));
            services.AddScoped(typeof(AgentSyncDefRunningJobValidator));
            services.AddScoped(typeof(LdapEntitiesIgnoreValidator));
            services.AddScoped(typeof(GetDbNamesFromServerConfigValidator));
            services.AddScoped(typeof(UploadConfigCertificateValidator));
            services.AddScoped(typeof(GetAgentValidator));
            services.AddScoped(typeof(DssChangedCheckValidator));
            services.AddScoped(typeof(GetAgentsFilterValidator));
            services.AddScoped(typeof(GetDomainsFilterValidator));
        }
    }
}
