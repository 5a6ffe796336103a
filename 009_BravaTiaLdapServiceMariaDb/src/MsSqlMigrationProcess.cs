/*
 * Copies agents, domains and sync definitions from Firebird into SQL Server, adding only rows
 * whose names are not yet in the target. MakeSessionFactory supplies a factory for either side
 * with that side's mapping classes, and TransferData opens one session on each. Sync definitions
 * come last so they can be attached to the target's agents and domains by name.
 */
#region

using System;
using System.Linq;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using FluentNHibernate.Utils;
using NHibernate;
using NHibernate.Dialect;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Service.MariaDb.Domain;

using NHibernate.Linq;

#endregion

namespace BravaTia.Ldap.Service.MariaDb
{
    public class MsSqlMigrationProcess
    {
        /// <summary>
        /// mariaSession is opened here on SQL Server, not MariaDB.
        /// </summary>
        public bool TransferData(string firebirdConnectionString, string mssqlDbConnectionString)
        {
            using (var firebirdSession = MakeSessionFactory(firebirdConnectionString, DataBaseType.Firebird).OpenSession())
            using (var mariaSession = MakeSessionFactory(mssqlDbConnectionString, DataBaseType.MsSql).OpenSession())
            {
                // The source list is loaded first with ToArray; then each agent is checked by name
                // against SQL Server before it is saved.
                foreach (var agent in firebirdSession.Query<LdapAgentTransfer>().ToArray())
                {
                    if (!mariaSession.Query<LdapAgentTransfer>().Any(a => a.AgentName == agent.AgentName))
                    {
                        var clone = agent.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                foreach (var domain in firebirdSession.Query<LdapDomainTransfer>().ToArray())
                {
                    if (!mariaSession.Query<LdapDomainTransfer>().Any(a => a.DomainName == domain.DomainName))
                    {
                        // DeepClone produces a new object for the target session to save and
                        // leaves the Firebird-tracked instance alone.
                        var clone = domain.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                // Sync definitions run last because they reference domains and agents that must
                // already be saved in the target.
                foreach (var syncDef in firebirdSession.Query<SyncDefTransfer>().ToArray())
                {
                    if (!mariaSession.Query<SyncDefTransfer>().Any(a => a.Name == syncDef.Name))
                    {
                        var clone = syncDef.DeepClone();
                        // Looked up by the source row's domain name; the result is null if SQL
                        // Server has no domain of that name.
                        clone.Domain = mariaSession.Query<LdapDomainTransfer>().FirstOrDefault(d => d.DomainName == syncDef.Domain.DomainName);
                        clone.Agent = mariaSession.Query<LdapAgentTransfer>().FirstOrDefault(d => d.AgentName == syncDef.Agent.AgentName);
                        mariaSession.Save(clone);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Builds a new factory on each call; SQL Server uses the 2008 configuration and dialect
        /// with the MsSql mapping classes.
        /// </summary>
        public ISessionFactory MakeSessionFactory(string connectionString, DataBaseType dataBaseType)
        {
            switch (dataBaseType)
            {
                case DataBaseType.MsSql:
                    return Fluently
                    .Configure()
                    .Database(MsSqlConfiguration.MsSql2008.ConnectionString(connectionString)
                    .Dialect<MsSql2008Dialect>())
                    .Mappings(m =>
                    {
                            m.FluentMappings.Add<Domain.MsSql.LdapDomainMap>().Add<Domain.MsSql.AgentMap>().Add<Domain.MsSql.SyncDefMap>()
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
            // Thrown for MariaDb or any value outside these two cases.
            throw new ArgumentOutOfRangeException(nameof(dataBaseType), dataBaseType, null);
        }
    }
}
