/*
 * Builds data-access objects for background jobs, each wired to a newly built session factory
 * builder. A session factory builder is made from an LDAP service config factory that is reloaded
 * on creation, request settings carrying the given SaaS customer name, and a persistence config
 * factory built from both plus the app config. Each Create call builds its own chain, so objects
 * from separate calls share nothing; only CreateDalSyncJobInstance hands one builder to two
 * objects.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service.Jobs
{
    public class BaseJob
    {
        protected readonly ILogger Logger;
        protected readonly ILdapServiceAppConfig AppConfig;

        private readonly IPersistenceConfigFactory _persistenceConfigFactory;
        private readonly LdapServiceConfigPath _ldapServiceConfigPath;

        protected BaseJob(ILogger logger, ILdapServiceAppConfig appConfig, IPersistenceConfigFactory persistenceConfigFactory, LdapServiceConfigPath ldapServiceConfigPath)
        {
            Logger = logger;
            AppConfig = appConfig;
            _persistenceConfigFactory = persistenceConfigFactory;
            _ldapServiceConfigPath = ldapServiceConfigPath;
        }

        /// <summary>
        /// The sync job and the scan result it receives share one session factory builder, so both
        /// work from the same customer's settings.
        /// </summary>
        protected DalSyncJob CreateDalSyncJobInstance(IMapper mapper, string saasCustomerName = "")
        {
            var sessionFactoryBuilder = CreateSessionFactoryBuilderInstance(saasCustomerName);

            return new DalSyncJob(GetLogger<DalSyncJob>(),
                             sessionFactoryBuilder,
                            new DalScanResult(GetLogger<DalScanResult>(), sessionFactoryBuilder),
                            mapper);
        }

        protected SessionFactoryBuilder CreateSessionFactoryBuilderInstance(string saasCustomerName = "")
        {
            var ldapServiceConfigFactory = CreateLdapServiceConfigFactoryInstance(saasCustomerName);

            // This one settings object goes to both the persistence config factory and the session
            // factory builder, so both see the same customer name.
            var ldapServiceRequestSettings = new LdapServiceRequestSettings(new HttpContextAccessor())
            {
                CloudCustomerName = saasCustomerName
            };

            var persistenceConfigFactory = new PersistenceConfigFactory(ldapServiceConfigFactory, AppConfig, ldapServiceRequestSettings);
            return new SessionFactoryBuilder(ldapServiceConfigFactory, GetLogger<SessionFactoryBuilder>(), ldapServiceRequestSettings, persistenceConfigFactory);
        }

        protected LdapServiceConfigFactory CreateLdapServiceConfigFactoryInstance(string saasCustomerName = "")
        {
            var ldapServiceConfigFactory = new LdapServiceConfigFactory(_ldapServiceConfigPath);
            // ReloadConfig runs on every new factory before it is handed out, so each call reloads
            // config rather than reusing an earlier factory.
            ldapServiceConfigFactory.ReloadConfig();

            return ldapServiceConfigFactory;
        }

        protected DalScanResult CreateDalScanResultInstance(string saasCustomerName = "")
        {
            return new DalScanResult(GetLogger<DalScanResult>(), CreateSessionFactoryBuilderInstance(saasCustomerName));
        }

        protected DalLdapCheck CreateDalLdapCheckInstance(string saasCustomerName = "")
        {
            return new DalLdapCheck(GetLogger<DalLdapCheck>(), CreateSessionFactoryBuilderInstance(saasCustomerName));
        }

        protected DalActiveObjects CreateDalActiveObjectsInstance(string saasCustomerName = "")
        {
            return new DalActiveObjects(GetLogger<DalActiveObjects>(), CreateSessionFactoryBuilderInstance(saasCustomerName));
        }

        /// <summary>
        /// A new NLog logger factory is made on every call, and the logger takes its category from
        /// T.
        /// </summary>
        protected static ILogger<T> GetLogger<T>()
        {
            var loggerFactory = new NLog.Extensions.Logging.NLogLoggerFactory();

            return loggerFactory.CreateLogger<T>();
        }
    }
}
