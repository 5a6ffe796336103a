/*
 * Gives DAL tests one shared customer database for their lifetime and supplies static helpers that
 * other tests reuse. NSubstitute stands in for configuration: the app config supplies the database
 * prefix and scripts folder, and the config factory supplies MySql connection settings.
 * InitializeAsync creates the database before any test calls Get. DisposeAsync first deletes the
 * database, then disposes the provider.
 */
using System.Reflection;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.DbTools;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.DTOs.Mappings;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MySqlConnector;
using NSubstitute;
using Xunit;

namespace Ldap.Tests.Dal;

/// <summary>
/// A customer database on the local MariaDB (scripts/services.d/mariadb.sh), made by the Service's
/// "create database" job (040 with the shipped script) and dropped by its "delete database" job; the
/// DAL is registered as the Service's DiBinder registers it, over the real session factory.
/// </summary>
public sealed class LdapDbFixture : IAsyncLifetime
{
    /// <summary>
    /// Scalar uses the same prefix to build database names, so this value and CloudDssDbPrefix must
    /// stay equal.
    /// </summary>
    public const string Prefix = "ldaptest_";
    /// <summary>
    /// Each fixture instance gets its own random customer, so separate runs do not share a
    /// database.
    /// </summary>
    public readonly string Customer = "c" + Guid.NewGuid().ToString("N")[..8];
    private readonly ServiceProvider _services;

    public LdapDbFixture()
    {
        // Returning Customer as the SaaS customer name points every resolved DAL at this fixture's
        // database.
        var settings = Substitute.For<ILdapServiceRequestSettings>();
        settings.SaaSCustomerName.Returns(Customer);
        // DAL types are scoped, so Get's fresh scope gives each call its own instances over the
        // session factory.
        _services = new ServiceCollection().AddLogging()
            .AddSingleton(AppConfig()).AddSingleton(ConfigFactory()).AddSingleton(settings)
            .AddScoped<SessionFactoryBuilder>().AddScoped<IPersistenceConfigFactory, PersistenceConfigFactory>()
            .AddScoped<IDalActiveObjects, DalActiveObjects>().AddScoped<IDalDomains, DalDomains>()
            .AddScoped<IDalSyncDef, DalSyncDef>().AddScoped<IDalSyncJob, DalSyncJob>()
            .AddScoped<IDalAgent, DalAgent>().AddScoped<IDalEntity, DalEntity>()
            .AddScoped<IDalScanResult, DalScanResult>().AddScoped<IDalLdapCheck, DalLdapCheck>()
            .AddScoped<IDalVersion, DalVersion>().AddScoped<IDalConfig, DalConfig>()
            .AddAutoMapper(typeof(SyncDefMapping))
            .BuildServiceProvider();
    }

    /// <summary>
    /// The default is the shipped scripts folder; DbToolsTests passes its own folder name to add a
    /// test script.
    /// </summary>
    public static ILdapServiceAppConfig AppConfig(string scriptsFolder = "UpgradeScripts")
    {
        var appConfig = Substitute.For<ILdapServiceAppConfig>();
        appConfig.CloudDssDbPrefix.Returns(Prefix);
        appConfig.DbUpgradeScriptsFolderPath.Returns(scriptsFolder);
        return appConfig;
    }

    public static ILdapServiceConfigFactory ConfigFactory()
    {
        var factory = Substitute.For<ILdapServiceConfigFactory>();
        // Server and credentials match the ones Scalar hard-codes, so the service and the direct
        // queries reach the same instance.
        factory.Config.Returns(new LdapServiceConfig
        {
            DbType = DataBaseType.MySql, DbServer = "127.0.0.1", DbPort = 3306, DbName = "unused",
            DbUser = "bravatia", DbPassword = "bravatia", AllowMySqlNoneSsl = true, AutoDatabaseCreation = true
        });
        return factory;
    }

    /// <summary>
    /// Each call builds a new UpgradeService with fresh substitutes, so callers share no state
    /// through it.
    /// </summary>
    public static UpgradeService Upgrade(string scriptsFolder = "UpgradeScripts") =>
        new(NullLogger<UpgradeService>.Instance, AppConfig(scriptsFolder), ConfigFactory(), null);

    /// <summary>
    /// The version set here is what the upgrade service compares script versions against.
    /// </summary>
    public static AssemblyName ServiceVersion(string version) => new("BravaTia.Ldap.Service") { Version = new Version(version) };

    /// <summary>
    /// Opens and disposes a new connection on every call and returns the first column of the first
    /// row; a COUNT(*) comes back as a long, as the 0L assertions expect.
    /// </summary>
    public static object Scalar(string customer, string sql)
    {
        using var conn = new MySqlConnection($"Server=127.0.0.1;User ID=bravatia;Password=bravatia;SslMode=None;Database={(customer == null ? "" : Prefix + customer)}");
        conn.Open();
        return new MySqlCommand(sql, conn).ExecuteScalar();
    }

    /// <summary>
    /// A new scope per call keeps scoped services from being shared between calls.
    /// </summary>
    public T Get<T>() => _services.CreateScope().ServiceProvider.GetRequiredService<T>();

    public async Task InitializeAsync()
    {
        var created = await Upgrade().ProcessUpgradeAsync(ServiceVersion("1.0.0.0"), new LdapServiceDbConfigDto(), Customer, needCreateDb: true);
        Assert.False(created.HasError, created.ErrorMessage);
    }

    public async Task DisposeAsync()
    {
        // The delete result is not checked, so the provider is still disposed if the drop fails.
        await Upgrade().ProcessDeleteDbAsync(ServiceVersion("1.0.0.0"), Customer);
        await _services.DisposeAsync();
    }
}
