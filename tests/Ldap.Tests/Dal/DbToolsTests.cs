/*
 * Drives the upgrade service against the local MariaDB through the LdapDbFixture helpers, and
 * checks how the version comparer reads script names. The integration test builds its own scripts
 * folder, then creates, upgrades and deletes one customer database, verifying each step with
 * direct SQL through LdapDbFixture.Scalar. The two comparer tests need no database.
 */
using System.Net;
using BravaTia.Ldap.DbTools;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using Xunit;

namespace Ldap.Tests.Dal;

public class DbToolsTests
{
    /// <summary>
    /// The Service's create, upgrade and delete database jobs on one customer database: creation runs
    /// the shipped script and leaves a later upgrade script alone; a newer service runs that upgrade
    /// script (a quoted ';' is not a statement end) and stores its version; delete drops the database.
    /// </summary>
    [Fact]
    public async Task CreateUpgradeDelete_CustomerDatabase()
    {
        // A separate scripts folder keeps the extra upgrade script out of the shipped folder that
        // LdapDbFixture.InitializeAsync creates its database from.
        var dir = Path.Combine(AppContext.BaseDirectory, "UpgradeScriptsTest", "MySql");
        Directory.CreateDirectory(dir);
        // Overwrite is true so a rerun in the same output directory does not fail on the existing
        // copy.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "UpgradeScripts", "MySql", "ldap_create_1.0.0m.sql"), Path.Combine(dir, "ldap_create_1.0.0m.sql"), true);
        // The 'a;b' literal holds a semicolon inside quotes, so the row only lands whole if the
        // script is not split at that character.
        File.WriteAllText(Path.Combine(dir, "ldap_upgrade_1.0.0m_1.1.0m_upgrade.sql"),
            "-- 1.1.0\nALTER TABLE t_config ADD note VARCHAR(20);\nINSERT INTO t_config (config_name, note) VALUES ('a;b', 'x');\n");
        var upgrade = LdapDbFixture.Upgrade("UpgradeScriptsTest");
        // A random eight-character suffix keeps repeated or parallel runs from meeting an existing
        // database.
        var customer = "u" + Guid.NewGuid().ToString("N")[..8];

        var created = await upgrade.ProcessUpgradeAsync(LdapDbFixture.ServiceVersion("1.0.0.0"), new LdapServiceDbConfigDto(), customer, needCreateDb: true);
        Assert.False(created.HasError, created.ErrorMessage);
        Assert.Equal("1.0.0.0", LdapDbFixture.Scalar(customer, "SELECT version_name FROM t_version"));
        Assert.Equal(0L, LdapDbFixture.Scalar(customer, "SELECT COUNT(*) FROM t_config"));

        var upgraded = await upgrade.ProcessUpgradeAsync(LdapDbFixture.ServiceVersion("1.1.0.7"), new LdapServiceDbConfigDto(), customer);
        Assert.False(upgraded.HasError, upgraded.ErrorMessage);
        Assert.Equal("1.1.0.0", LdapDbFixture.Scalar(customer, "SELECT version_name FROM t_version"));
        Assert.Equal("x", LdapDbFixture.Scalar(customer, "SELECT note FROM t_config WHERE config_name = 'a;b'"));

        var deleted = await upgrade.ProcessDeleteDbAsync(LdapDbFixture.ServiceVersion("1.1.0.0"), customer);
        Assert.Equal(HttpStatusCode.NoContent, deleted.StatusCode);
        // A null customer connects with no database selected, so this server-wide count finds no
        // schema left under the prefixed name.
        Assert.Equal(0L, LdapDbFixture.Scalar(null, $"SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = '{LdapDbFixture.Prefix}{customer}'"));
    }

    [Theory]
    [InlineData("ldap_create_1.0.0m", "1.0.0.0")]
    [InlineData("ldap_create_5.2.7.9m", "5.2.7.0")]
    [InlineData("ldap_upgrade_1.0.0m_1.1.0m_upgrade", "1.1.0.0")]
    [InlineData("ldap_upgrade_1.2.3m_upgrade", "1.2.3.0")]
    public void TargetVersion_ComesFromTheScriptName(string script, string expected) =>
        Assert.Equal(new Version(expected), new VersionComparer('m').GetTargetVersion(script));

    /// <summary>
    /// 2.0.0m is above service version 1.5, so the newest remaining creation script, 1.1.0m, is
    /// chosen over 1.0.0m.
    /// </summary>
    [Fact]
    public void CreationScript_IsTheNewestNotAboveTheService() =>
        Assert.Equal("ldap_create_1.1.0m", new VersionComparer('m').GetCorrectCreationScript(
            new List<string> { "ldap_create_1.0.0m", "ldap_create_1.1.0m", "ldap_create_2.0.0m" }, new Version(1, 5, 0, 0)));
}
