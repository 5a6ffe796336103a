/*
 * Turns the current request's customer name, the shared service configuration and the
 * application's database prefix into a Fluent NHibernate database configurer.
 * Utils.GetConnectionString builds the connection string, and the configured database type chooses
 * the driver and dialect that wrap it. The three injected settings objects are only read here.
 */
using FluentNHibernate.Cfg.Db;
using NHibernate.Driver.MySqlConnector;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using System;

namespace BravaTia.Ldap.Dal.Infrastructure
{
    public class PersistenceConfigFactory : IPersistenceConfigFactory
    {
        private readonly ILdapServiceConfigFactory _config;
        private readonly ILdapServiceAppConfig _appConfig;
        private readonly ILdapServiceRequestSettings _requestSettings;

        public PersistenceConfigFactory(ILdapServiceConfigFactory config, 
            ILdapServiceAppConfig appConfig,
            ILdapServiceRequestSettings requestSettings)
        {
            _config = config;
            _appConfig = appConfig;
            _requestSettings = requestSettings;

        }
        public IPersistenceConfigurer GetPersistenceConfig()
        {
            // Computed before the switch so every branch shares one string; it is built even when
            // the type turns out to be unsupported.
            var connectionString = Utils.GetConnectionString(_requestSettings.SaaSCustomerName, _config.Config, _appConfig.CloudDssDbPrefix);

            switch (_config.Config.DbType)
            {
                // Both SQL Server versions use the 2008 configuration and dialect.
                case DataBaseType.MSSql2008:
                case DataBaseType.MSSql2012:
                    return MsSqlConfiguration.MsSql2008.ConnectionString(connectionString)
                        .Dialect<NHibernate.Dialect.MsSql2008Dialect>();

                // MySQL and MariaDB share the MySqlConnector driver and the generic MySQL dialect.
                case DataBaseType.MySQL:
                case DataBaseType.MariaDB:
                    return MySQLConfiguration.Standard
                        .Driver<MySqlConnectorDriver>()
                        .Dialect<NHibernate.Dialect.MySQLDialect>()
                        .ConnectionString(connectionString);

                case DataBaseType.Firebird:
                    return new FirebirdConfiguration().ConnectionString(connectionString);

                default:
                    // Any other value, including an undefined enum value, throws with no message.
                    throw new ArgumentOutOfRangeException();
            }               
        }
    }
}
