/*
 * Builds a Firebird database with the service's own schema, fills it through the service's session
 * factory, then runs the MariaDB migration program twice as a child process and checks what
 * arrived in the customer schema. The Firebird file and the MariaDB customer get random names so
 * runs don't collide. Both databases and the working directory are removed in finally.
 */
using System.Diagnostics;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.DbTools;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.SyncDefinition;
using Ldap.Tests.Dal;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;

namespace Ldap.Tests.Tools;

public class MigrationTests
{
    /// <summary>
    /// The DB migration program (009) copies an LDAP database that the Service made on Firebird
    /// (scripts/services.d/firebird.sh: 040 creates the file, 017's session factory the tables) into a
    /// customer database made on MariaDB, after a backup of the Firebird file (by default "backup" in the
    /// working directory); a second run copies nothing twice.
    /// </summary>
    [Fact]
    public async Task FirebirdDatabase_IsCopiedToMariaDb()
    {
        var name = "ldaptest_" + Guid.NewGuid().ToString("N")[..8];
        var fbDto = new LdapServiceDbConfigDto
        {
            DbType = DataBaseType.FireBird, DbServer = "localhost", DbName = $"/var/lib/firebird/3.0/data/{name}.fdb", DbUser = "sysdba", DbPassword = "bravatia", FirebirdDbType = 0
        };
        // Creates the empty Firebird file; the tables come later from the session factory built
        // with update: true.
        new DbServerCreator(new Version(1, 0, 0, 0), fbDto, "UpgradeScripts").CreateDbServer().CreateDb();
        var config = Substitute.For<ILdapServiceConfigFactory>();
        var fbConfig = fbDto.CreateConfigFromDto();
        // The substitute returns this one config object to both the session factory builder and
        // the persistence config factory.
        fbConfig.AutoDatabaseCreation = true;
        config.Config.Returns(fbConfig);
        var settings = Substitute.For<ILdapServiceRequestSettings>();
        using (var factory = new SessionFactoryBuilder(config, NullLogger<SessionFactoryBuilder>.Instance, settings,
                   new PersistenceConfigFactory(config, LdapDbFixture.AppConfig(), settings)).BuildSessionFactory(update: true))
        using (var s = factory.OpenSession())
        using (var tx = s.BeginTransaction())
        {
            var agent = new LdapAgentConfig { AgentName = "fb-agent", Status = AgentStatus.Approved, RequestIntervalSec = 30 };
            var domain = new LdapDomain { DomainName = "fb.test", UserName = "cn=admin", Password = "secret", Type = LdapServerType.OpenLdap, Port = 389 };
            s.Save(agent);
            s.Save(domain);
            // The sync definition references the agent and domain saved before it in the same
            // transaction, giving the joins checked after migration exactly one row.
            s.Save(new SyncDef { Name = "fb-sync", Agent = agent, Domain = domain, Enabled = '1', ObjectsTypeToSync = ActiveObjectType.User, SyncCron = "0 0 * * * ?" });
            tx.Commit();
        }
        // The backup copies the database file, which the server holds while a (pooled) connection is attached.
        FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();

        var customer = "m" + Guid.NewGuid().ToString("N")[..8];
        await LdapDbFixture.Upgrade().ProcessUpgradeAsync(LdapDbFixture.ServiceVersion("1.0.0.0"), new LdapServiceDbConfigDto(), customer, needCreateDb: true);
        var work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName;
        try
        {
            // Two runs: the second must also exit with 0 and, as the counts below show, add no
            // rows.
            for (var run = 0; run < 2; run++)
            {
                var info = new ProcessStartInfo("dotnet") { WorkingDirectory = work, RedirectStandardError = true };
                foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "BravaTia.Ldap.Service.MariaDb.dll"), "-fb", BravaTia.Ldap.Common.Utils.GetConnectionString("", fbConfig, ""), "-maria",
                             $"Server=127.0.0.1;Database={LdapDbFixture.Prefix}{customer};User ID=bravatia;Password=bravatia;SslMode=None" })
                    info.ArgumentList.Add(a);
                using var process = Process.Start(info)!;
                // Standard error is read to the end before waiting for exit, so a full pipe cannot
                // stall the child; its text becomes the assertion message on a non-zero exit code.
                var error = await process.StandardError.ReadToEndAsync();
                await process.WaitForExitAsync();
                Assert.True(process.ExitCode == 0, error);
            }

            // The backup file is written to the working directory, which is why the process is
            // started there.
            Assert.True(new FileInfo(Path.Combine(work, "backup")).Length > 0);
            // One joined string checks the names, the agent status as its stored number, the port
            // and the password together.
            Assert.Equal("fb-sync fb-agent fb.test 2 389 secret", LdapDbFixture.Scalar(customer,
                "SELECT CONCAT_WS(' ', s.name, a.agent_name, d.domain_name, a.agent_status, d.port, d.password) FROM t_sync_def s " +
                "JOIN t_agents a ON a.AgentId = s.agent_id JOIN t_domains d ON d.DomainId = s.domain_id"));
            // One agent, one domain and one sync definition in all; a second copy would raise the
            // total above 3.
            Assert.Equal(3L, LdapDbFixture.Scalar(customer,
                "SELECT (SELECT COUNT(*) FROM t_agents) + (SELECT COUNT(*) FROM t_domains) + (SELECT COUNT(*) FROM t_sync_def)"));
        }
        finally
        {
            await LdapDbFixture.Upgrade().ProcessDeleteDbAsync(LdapDbFixture.ServiceVersion("1.0.0.0"), customer);
            new DbServerCreator(new Version(1, 0, 0, 0), fbDto, "UpgradeScripts").CreateDbServer().DeleteDb();
            Directory.Delete(work, true);
        }
    }
}
