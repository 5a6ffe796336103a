/*
 * Copies agents, domains and sync definitions from a Firebird database into MariaDB, skipping each
 * row whose name already exists in the target. MakeSessionFactory builds an NHibernate session
 * factory for one database type, with that type's driver and mapping classes and the
 * UtcNoMsConvention; TransferData opens one session on each database. Order matters: agents and
 * domains are copied before sync definitions, because each new sync definition is re-linked to the
 * target's domain and agent, looked up by name.
 */
#region

using System;
using System.Linq;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Utils;
using NHibernate;
using NHibernate.Dialect;
using NHibernate.Driver.MySqlConnector;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Service.MariaDb.Domain;

using NHibernate.Linq;

#endregion

namespace BravaTia.Ldap.Service.MariaDb
{
    public class MariaMigrationProcess
    {
        /// <summary>
        /// Returns true whenever it runs to the end, so any failure reaches the caller as an
        /// exception.
        /// </summary>
        public bool TransferData(string firebirdConnectionString, string mariaDbConnectionString)
        {
            using (var firebirdSession = MakeSessionFactory(firebirdConnectionString, DataBaseType.Firebird).OpenSession())
            using (var mariaSession = MakeSessionFactory(mariaDbConnectionString, DataBaseType.MariaDb).OpenSession())
            {
                // ToArray reads all source agents up front; each one then costs one existence
                // query on the target.
                foreach (var agent in firebirdSession.Query<LdapAgentTransfer>().ToArray())
                {
                    // Rows are matched by name, not by id, so an agent already in MariaDB under
                    // the same name is left as it is.
                    if (!mariaSession.Query<LdapAgentTransfer>().Any(a => a.AgentName == agent.AgentName))
                    {
                        // The clone is a separate object, so the instance tracked by the Firebird
                        // session is not handed to the MariaDB session.
                        var clone = agent.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                foreach (var domain in firebirdSession.Query<LdapDomainTransfer>().ToArray())
                {
                    if (!mariaSession.Query<LdapDomainTransfer>().Any(a => a.DomainName == domain.DomainName))
                    {
                        var clone = domain.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                foreach (var syncDef in  firebirdSession.Query<SyncDefTransfer>().ToArray())
                {
                    if (!mariaSession.Query<SyncDefTransfer>().Any(a => a.Name == syncDef.Name))
                    {
                        var clone = syncDef.DeepClone();
                        // Links are re-pointed to target rows found by name: a sync definition on
                        // domain X gets the MariaDB domain named X. FirstOrDefault gives null when
                        // no name matches.
                        clone.Domain = mariaSession.Query<LdapDomainTransfer>().FirstOrDefault(d => d.DomainName == syncDef.Domain.DomainName);
                        clone.Agent = mariaSession.Query<LdapAgentTransfer>().FirstOrDefault(d => d.AgentName == syncDef.Agent.AgentName);
                        mariaSession.Save(clone);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Builds a new session factory on every call; the type picks the driver, dialect and
        /// mapping classes.
        /// </summary>
        public ISessionFactory MakeSessionFactory(string connectionString, DataBaseType dataBaseType)
        {
            switch (dataBaseType)
            {
                case DataBaseType.MariaDb:
                    return Fluently
                    .Configure()
                    .Database(MySQLConfiguration.Standard.Driver<MySqlConnectorDriver>().Dialect<MySQLDialect>().ConnectionString(connectionString))
                    .Mappings(m =>
                    {
                            m.FluentMappings.Add<Domain.Maria.LdapDomainMap>().Add<Domain.Maria.AgentMap>().Add<Domain.Maria.SyncDefMap>()
                                .Conventions.Add<UtcNoMsConvention>(new UtcNoMsConvention());
                    })
                     .CurrentSessionContext("call")
                    .BuildSessionFactory();

                case DataBaseType.Firebird:
                    return Fluently
                    .Configure()
                    .Database(new FirebirdConfiguration().ConnectionString(connectionString))
                    .Mappings(m =>
                    {
                            m.FluentMappings.Add<Domain.Firebird.LdapDomainMap>().Add<Domain.Firebird.AgentMap>().Add<Domain.Firebird.SyncDefMap>()
                                .Conventions.Add<UtcNoMsConvention>(new UtcNoMsConvention());
                    })
                    .CurrentSessionContext("call")
                    .BuildSessionFactory();
            }
            // Reached for any other type, MsSql included.
            throw new ArgumentOutOfRangeException(nameof(dataBaseType), dataBaseType, null);
        }
    }
}
