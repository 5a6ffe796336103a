using System;
using System.IO;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;
using CloudDirectories;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ldap.Tests.Cloud;

/// <summary>
/// Starts the cloud-directories stand-in (127.0.0.1:5300 and :443, with the certificate of
/// scripts/services.d/clouddirs.sh) on its shipped directory file, and points the SDK stand-ins at it.
/// </summary>
public sealed class CloudDirectoriesFixture : IAsyncLifetime
{
    private WebApplication _server;

    public AgentConfigApp Config { get; } = new()
    {
        AzureAdClientTimeoutSec = 30, GoogleClientTimeoutSec = 30,
        AzureUserBatchSize = "2", GoogleUserBatchSize = "2", OktaUserBatchSize = "2",
    };

    /// <summary>
    /// The stand-in's directory data, as its routes read it.
    /// </summary>
    public DirectoryData Data => _server.Services.GetRequiredService<DirectoryData>();

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("MSGRAPH_BASE_URL", "https://127.0.0.1:5300/v1.0");
        Environment.SetEnvironmentVariable("AZURE_AUTHORITY_HOST", "https://127.0.0.1:5300");
        Environment.SetEnvironmentVariable("GOOGLE_ADMIN_DIRECTORY_URL", "https://127.0.0.1:5300/");
        _server = CloudDirectoriesServer.Build(new[] { "--directory", Path.Combine(AppContext.BaseDirectory, "directory.json") });
        await _server.StartAsync();
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// <summary>
    /// A domain of the type, with the stand-in's credentials, and a sync definition for it.
    /// </summary>
    public static SyncDef SyncDef(LdapServerType type, string attributes) => new()
    {
        Name = type.ToString(), AttributesToSync = attributes, CreateGroupFromStartNode = '1',
        Domain = type switch
        {
            LdapServerType.Azure => new LdapDomain { Type = type, TenantId = "bravatia-test", ClientId = "5f6c2a10-7d1e-4b8e-9a51-1f2e3d4c5b6a", ClientSecret = "stand-in-secret" },
            LdapServerType.Google => new LdapDomain { Type = type, DomainName = "bravatia.test", UserName = "admin@bravatia.test" },
            _ => new LdapDomain { Type = type, DomainName = "127.0.0.1", ClientId = "0oastandinclient", ClientSecret = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "okta-client-jwk.json")) },
        },
    };
}

[CollectionDefinition("CloudDirectories")]
public class CloudDirectoriesCollection : ICollectionFixture<CloudDirectoriesFixture>
{
}
