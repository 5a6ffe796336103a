/*
 * Builds NHibernate session factories and keeps one per SaaS customer in a dictionary that
 * CacheHelper stores under a single static key, so later requests for the same customer reuse it.
 * TryBuildSessionFactory must succeed before OpenSession: it fills the SessionFactory property
 * from that dictionary or builds a new factory from the persistence configurer, the assembly's
 * fluent mappings and a UTC convention. CloseSession disposes a factory only once it is gone from
 * the cached dictionary, and CleanAllSessions drops the whole dictionary so the next request
 * rebuilds. A static lock guards the lookup-and-add and the close check.
 */
using System;
using System.Collections.Generic;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Microsoft.Extensions.Logging;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Driver.MySqlConnector;
using NHibernate.Tool.hbm2ddl;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.Map;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Dal.Infrastructure
{
    public class SessionFactoryBuilder
    {
        /// <summary>
        /// Cache key for the dictionary of per-customer factories, shared by every instance.
        /// </summary>
        private static string SessionFactoryListKey = "SessionFactory_List";
        private readonly ILdapServiceConfigFactory _config;
        private readonly ILogger<SessionFactoryBuilder> _logger;
        /// <summary>
        /// Static, so it serialises dictionary access across all builder instances, not just within
        /// one.
        /// </summary>
        private static readonly object LockObject = new object();
        private readonly ILdapServiceRequestSettings _requestSettings;
        private readonly IPersistenceConfigFactory _persistenceConfigFactory;


        public SessionFactoryBuilder(ILdapServiceConfigFactory config, 
            ILogger<SessionFactoryBuilder> logger,
            ILdapServiceRequestSettings requestSettings,
            IPersistenceConfigFactory persistenceConfigFactory
            )
        {
            _config = config;
            _logger = logger;
            _requestSettings = requestSettings;
            _persistenceConfigFactory = persistenceConfigFactory;

        }

        /// <summary>
        /// Leaves the logger, request settings and persistence factory null; the logger calls use
        /// ?., but GetSessionFactory and GetPersistenceConfig read the other two.
        /// </summary>
        public SessionFactoryBuilder(ILdapServiceConfigFactory config)
        {
            _config = config;
        }

        /// <summary>
        /// Null until TryBuildSessionFactory succeeds; OpenSession and CloseSession use it
        /// directly.
        /// </summary>
        public ISessionFactory SessionFactory { get; set; }

        /// <summary>
        /// Called only under LockObject from TryBuildSessionFactory, since it reads, creates and
        /// adds to the shared dictionary.
        /// </summary>
        private ISessionFactory GetSessionFactory()
        {
            var existingSession = CacheHelper.GetObjectFromCache(SessionFactoryListKey);

            // Example: customer name "acme" gives the key "session_acme".
            var key = "session_" + _requestSettings.SaaSCustomerName;

            Dictionary<string, ISessionFactory> sessionDict = new Dictionary<string, ISessionFactory>();
            if (existingSession == null)
            {
                // On a cold cache an empty dictionary is stored right away; the local one is
                // filled below and saved again.
                CacheHelper.SaveObjectToCache(SessionFactoryListKey, sessionDict);
            }
            else
            {
                sessionDict = (Dictionary<string, ISessionFactory>)existingSession;
            }

            if (sessionDict.TryGetValue(key, out ISessionFactory result))
            {
                return result;
            }

            // Cache miss: builds with update set, which only takes effect when
            // AutoDatabaseCreation is on.
            result = BuildSessionFactory(update: true);
            try
            {
                // Add throws on a duplicate key; the error is logged and the newly built factory
                // is still returned.
                sessionDict.Add(key, result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Trying to add value key in sessionDict exception");
            }
            // Saved again so the cache holds the dictionary with the new entry.
            CacheHelper.SaveObjectToCache(SessionFactoryListKey, sessionDict);

            return result;
        }

        /// <summary>
        /// Removes the whole dictionary, so every customer's factory is rebuilt on the next
        /// TryBuildSessionFactory; the removed factories are not closed here.
        /// </summary>
        public static void CleanAllSessions()
        {
            if (CacheHelper.GetObjectFromCache(SessionFactoryListKey) != null)
            {
                CacheHelper.DeleteObjectFromCache(SessionFactoryListKey);
            }
        }

        public ISession OpenSession()
        {
            // Throws NullReferenceException unless TryBuildSessionFactory has succeeded first.
            return SessionFactory.OpenSession();
        }

        public void CloseSession()
        {
            // A factory still held in the shared cache stays open, because other requests for the
            // same customer use it.
            lock (LockObject)
            {
                var cached = CacheHelper.GetObjectFromCache(SessionFactoryListKey) as Dictionary<string, ISessionFactory>;
                if (cached != null && cached.ContainsValue(SessionFactory))
                {
                    return;
                }
            }
            // Reached only for a factory no longer in the cache, for example after
            // CleanAllSessions; this runs outside the lock.
            SessionFactory.Close();
            SessionFactory.Dispose();
        }

        /// <summary>
        /// create drops and recreates all tables, update alters the schema in place; neither has
        /// any effect unless AutoDatabaseCreation is set.
        /// </summary>
        public ISessionFactory BuildSessionFactory(bool create = false, bool update = false)
        {
            try
            {
                // Maps every fluent ClassMap in the assembly holding LdapDomainMap, applies
                // UtcNoMsConvention, and binds the current session to the call context.
                var builtConfiguration = 
                    Fluently.Configure()
                    .Database(GetPersistenceConfig())
                    .Mappings(m => 
                        m.FluentMappings
                        .AddFromAssemblyOf<LdapDomainMap>()
                        .Conventions
                        .Add<UtcNoMsConvention>(new UtcNoMsConvention())).CurrentSessionContext("call");
                if (_config.Config.AutoDatabaseCreation)
                {
                    builtConfiguration.ExposeConfiguration(cfg => { BuildSchema(cfg, create, update); });
                }
                return builtConfiguration.BuildSessionFactory();
            }
            catch (Exception ex)
            {
                // Logs only the inner exception, which is null when there is none, then rethrows
                // the original.
                _logger?.LogError(ex.InnerException,"BuildSessionFactory error");
                throw;
            }

        }

        /// <summary>
        /// Returns false instead of throwing on any failure, including the cache lookup, so callers
        /// must check it before calling OpenSession.
        /// </summary>
        public bool TryBuildSessionFactory()
        {
            try
            {
                lock (LockObject)
                {
                    this.SessionFactory = GetSessionFactory();
                }

                return true;
            }
            catch (System.Exception ex)
            {
                //This is the case when there is no connecton to the db
                _logger?.LogError(ex, "Error Build SessionFactory");

                return false;
            }
        }

        private IPersistenceConfigurer GetPersistenceConfig()
        {
           return _persistenceConfigFactory.GetPersistenceConfig();
        }

        //create new tables if model was changed
        //set create = true to CreateOverwrite - will DROP ALL Tables!!! 
        private void BuildSchema(Configuration config, bool create = false, bool update = false)
        {
            // SchemaExport.Create drops and recreates the tables; otherwise SchemaUpdate writes
            // the script to stdout and applies it only when update is true.
            if (create)
            {
                new SchemaExport(config).Create(useStdOut: true, execute: true);
            }
            else
            {
                new SchemaUpdate(config).Execute(useStdOut: true, doUpdate: update);
            }
        }

        /// <summary>
        /// Builds a throwaway factory to test connectivity; any exception yields false, and the
        /// factory is closed, never cached.
        /// </summary>
        public bool CheckDbConnection()
        {
            var success = false;

            try
            {
                var session = BuildSessionFactory(update: true);

                success = session != null;
                session?.Close();

                return success;
            }
            catch (Exception e)
            {
                return success;
            }
        }
    }
}
