/*
 * Copies agents, domains and sync definitions from Firebird into MariaDB and can also copy the
 * Firebird database file to a backup path. TransferData opens a Firebird session and a MariaDB
 * session through MakeSessionFactory, then copies rows whose names are missing in the target.
 * Agents and domains go first, because each copied sync definition is attached to the target's
 * agent and domain of the same name. MakeBackup is independent of the transfer and works only on
 * the connection string, not on a session.
 */
#region

using System;
using System.IO;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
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
    public class MigrationProcess
    {
        /// <summary>
        /// Reads the Database entry of the Firebird connection string and copies that file to
        /// backup, overwriting any existing file; this works only if that entry is a file path this
        /// process can read.
        /// </summary>
        internal void MakeBackup(string firebirdConnectionString, string backup)
        {
            var firebirdConnection = new FbConnectionStringBuilder(firebirdConnectionString);
            File.Copy(firebirdConnection.Database, backup, true);
        }
        public bool TransferData(string firebirdConnectionString, string mariaDbConnectionString)
        {
            using (var firebirdSession = MakeSessionFactory(firebirdConnectionString, DataBaseType.Firebird).OpenSession())
            using (var mariaSession = MakeSessionFactory(mariaDbConnectionString, DataBaseType.MariaDb).OpenSession())
            {
                foreach (var agent in firebirdSession.Query<LdapAgentTransfer>().ToArray())
                {
                    // Name decides existence: a source agent whose name is already in MariaDB is
                    // skipped even if its id differs.
                    if (!mariaSession.Query<LdapAgentTransfer>().Any(a => a.AgentName == agent.AgentName))
                    {
                        var clone = agent.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                // Domains are saved before sync definitions so that the lookups below can find
                // them.
                foreach (var domain in firebirdSession.Query<LdapDomainTransfer>().ToArray())
                {
                    if (!mariaSession.Query<LdapDomainTransfer>().Any(a => a.DomainName == domain.DomainName))
                    {
                        var clone = domain.DeepClone();
                        mariaSession.Save(clone);
                    }
                }

                foreach (var syncDef in firebirdSession.Query<SyncDefTransfer>().ToArray())
                {
                    if (!mariaSession.Query<SyncDefTransfer>().Any(a => a.Name == syncDef.Name))
                    {
                        var clone = syncDef.DeepClone();
                        // Domain and agent are replaced by the target's rows with the same names;
                        // each becomes null when no name matches.
                        clone.Domain = mariaSession.Query<LdapDomainTransfer>().FirstOrDefault(d => d.DomainName == syncDef.Domain.DomainName);
                        clone.Agent = mariaSession.Query<LdapAgentTransfer>().FirstOrDefault(d => d.AgentName == syncDef.Agent.AgentName);
                        mariaSession.Save(clone);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Returns a fresh factory. MariaDB uses the MySqlConnector driver with the MySQL dialect,
        /// Firebird uses its own configuration, and both add UtcNoMsConvention to their mappings.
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
            // Any type other than MariaDb or Firebird ends here.
            throw new ArgumentOutOfRangeException(nameof(dataBaseType), dataBaseType, null);
        }
    }
}
