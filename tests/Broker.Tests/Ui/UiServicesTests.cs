/*
 * Drives the desktop UI's service layer over HTTP against a running agent provided by the UiAgent
 * collection fixture, with the services registered as the UI registers them. Each test creates
 * what it needs through the services, acts on it, reads the result back and deletes it again, so
 * the shared agent is left as it was found. Receivers are told apart by a fresh client id and
 * services by their own plug-in key, so tests on the same agent don't collide. Failures are
 * expected as returned messages or statuses, not as exceptions.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using CloudBrokerAgentUI.Core.Services;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands;
using CloudBrokerAgentUI.Core.Utils;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Broker.Tests.Ui;

/// <summary>
/// The desktop UI's jobs through 044's services, registered as the UI registers them, against the
/// started agent and the stand-in hub.
/// </summary>
[Collection(UiAgent.Collection)]
public class UiServicesTests(UiAgent agent)
{
    /// <summary>
    /// xUnit builds a new test-class instance for every test, so each test gets its own container
    /// and its own singletons; BaseUrl aims every service at the fixture's agent.
    /// </summary>
    private readonly IServiceProvider _services = new ServiceCollection()
        .AddLogging()
        .Configure<ApiSettings>(o => o.BaseUrl = agent.BaseUrl)
        .AddSingleton<IApiService, ApiService>()
        .AddSingleton<ISynchronizeService, SynchronizeService>()
        .AddSingleton<IReceiverService, ReceiverService>()
        .AddSingleton<IDeleteService, DeleteService>()
        .AddSingleton<IGenericPluginsService, GenericPluginsService>()
        .AddSingleton<ICredentialService, CredentialService>()
        .AddSingleton<IAddCredentialService, AddCredentialService>()
        .AddSingleton<IIntegrationService, IntegrationService>()
        .AddSingleton<IListedTenantsService, ListedTenantsService>()
        .AddSingleton<ICredentialStatusPollingService, CredentialStatusPollingService>()
        .AddSingleton<ITroubleshootService, TroubleshootService>()
        .AddAutoMapper(o => o.AddMappingProfileFromAssemblies([typeof(ApiService).Assembly, typeof(PluginType).Assembly]))
        .AddCoreMediatR()
        .BuildServiceProvider();

    /// <summary>
    /// GetRequiredService throws when a type isn't registered, so a missing registration fails at
    /// the point of use.
    /// </summary>
    private T Get<T>() => _services.GetRequiredService<T>();

    [Fact]
    public async Task Receivers_are_added_edited_checked_and_deleted()
    {
        var receivers = Get<IReceiverService>();
        // A fresh client id lets Single pick out this run's receiver even when earlier runs left
        // others behind.
        var clientId = Guid.NewGuid().ToString();
        // The secret is encrypted before saving, as the UI stores it; Save answers with a message,
        // not an object.
        Assert.Contains("Success", await receivers.Save(new BrokerHubReceiverDto { Location = agent.HubUrl, ClientId = clientId, ClientSecret = Encryption.SafeEncrypt("secret") }));
        var saved = (await receivers.GetAll()).Single(r => r.ClientId == clientId);
        // Id is nullable on the DTO and is only filled once the agent has stored the receiver.
        var id = saved.Id!.Value;
        // The list carries the state the agent checked on reading it.
        Assert.Equal(BrokerhubreceiverConnectionStatus.Ok, saved.ConnectionStatus);

        // The id goes in the query, the secret comes back as the agent keeps it.
        var byId = await receivers.GetById(id);
        // Decrypting the returned secret must give back the plain "secret" that was encrypted on
        // save.
        Assert.Equal((id, "secret"), (byId.Id!.Value, Encryption.SafeDecrypt(byId.ClientSecret)));
        // One check goes by the stored record's id, the next by the data just read, so both ways
        // of reaching the hub are covered.
        Assert.Equal(BrokerhubreceiverConnectionStatus.Ok, (await receivers.CheckById(id)).Status);
        Assert.Equal(BrokerhubreceiverConnectionStatus.Ok, (await receivers.CheckByData(byId)).Status);

        // Update sends the whole DTO; reading 7 back shows the field was stored, not only echoed.
        byId.BufferSizeInMb = 7;
        await receivers.Update(byId);
        Assert.Equal(7, (await receivers.GetById(id)).BufferSizeInMb);
        // Only a non-empty answer is required from the buffer clear.
        Assert.False(string.IsNullOrEmpty(await receivers.ClearBufferByReceiverId(id)));

        // Setting true and then false proves the flag really changes, and leaves it off for later
        // tests.
        await receivers.UpdateChromeEnabled(true);
        Assert.True(await receivers.GetChromeDebug());
        await receivers.UpdateChromeEnabled(false);
        Assert.False(await receivers.GetChromeDebug());

        // The id goes as the DELETE body.
        await receivers.Delete(id);
        Assert.DoesNotContain(await receivers.GetAll(), r => r.Id == id);
    }

    [Fact]
    public async Task Services_are_listed_added_paused_synced_protected_troubleshot_and_deleted()
    {
        // nameof turns the enum member into the plug-in key string the services use.
        const string plugin = nameof(PluginType.CursorAi);
        var generic = Get<IGenericPluginsService>();
        var credentials = Get<ICredentialService>();
        // Single fails if the plug-in is missing from the agent's list or listed twice.
        var details = (await generic.GetGenericPluginDetails()).Single(p => p.PluginKey == plugin);
        Assert.False(string.IsNullOrEmpty(await generic.GetLocalStoragePathDetails()));

        // Deleting first clears any credential a failed earlier run left for this plug-in, so the
        // add below starts fresh.
        await Get<IDeleteService>().Delete(plugin);
        // The availability flags are copied from the plug-in's own details, and default
        // sample-rate options are used.
        Assert.Contains("Success", await Get<IAddCredentialService>().AddCredentialAsync(plugin, details.PluginName, "", true,
            details.LACAvailable, details.LocalStorageAvailable, new SampleRateOptions()));
        var record = (await credentials.GetAllRecords()).PluginsRecords.Single(r => r.PluginKey == plugin);

        // Pause and release look the credential up by plug-in and act on its id.
        Assert.Contains("Success", await credentials.Pause(plugin));
        Assert.False((await credentials.GetByIdCredentialData(record.CredentialId)).IsRelease);
        Assert.Contains("Success", await credentials.Release(plugin));
        var credential = await credentials.GetByIdCredentialData(record.CredentialId);
        Assert.True(credential.IsRelease);

        // The scan added with the credential is polled to its end; a sync asked for within a minute
        // of it is refused, with the agent's reason.
        var status = new TaskCompletionSource<ScanStatusDto>();
        // The callback runs on every poll; Unknown results are skipped, and TrySetResult makes
        // polls after the first real status no-ops.
        Get<ICredentialStatusPollingService>().Subscribe(record.CredentialId.ToString(), 1, s => { if (s.Status != SyncStatus.Unknown) status.TrySetResult(s); });
        // WaitAsync bounds the wait at 60 s and throws a TimeoutException if the scan never
        // reports.
        Assert.Equal(SyncStatus.Ok, (await status.Task.WaitAsync(TimeSpan.FromSeconds(60))).Status);
        // The sync follows the scan's end within seconds, so the agent's within-a-minute rule must
        // refuse it.
        Assert.Contains("less than a minute ago", (await Get<ISynchronizeService>().SynchronizeAsync(record.CredentialId)).ErrorMessage);

        // Updated once the scan, which writes the credential back, has ended.
        await credentials.UpdateCredentialsData(record.CredentialId, credential with { SampleRateOptions = new SampleRateOptions { SampleRate = SampleRate.Daily } });
        Assert.Equal(SampleRate.Daily, (await credentials.GetByIdCredentialData(record.CredentialId)).SampleRateOptions.SampleRate);

        // The password is encrypted before sending, and the login read back is decrypted to
        // compare.
        Assert.Contains("Success", await credentials.AddUpdateProtectCredentialsData(new ProtectCredentialsDto
            { UserName = "user", Password = Encryption.SafeEncrypt("password"), PluginType = PluginType.CursorAi }));
        var login = await credentials.GetProtectCredentialDataPlugin(plugin);
        Assert.Equal(("user", "password"), (login.UserName, Encryption.SafeDecrypt(login.Password)));

        // Troubleshooting rebuilds the plug-in here from the agent's settings and runs it.
        var troubleshoot = await Get<ITroubleshootService>().TroubleshootAsync(plugin);
        // The plug-in returned by troubleshooting is called directly with the login stored above;
        // any feature at all counts.
        Assert.NotEmpty(await troubleshoot.Plugin.GetFeaturesAsync(true, "user", "password", ""));

        // Deleting the plug-in must also remove its record from the list.
        await Get<IDeleteService>().Delete(plugin);
        Assert.DoesNotContain((await credentials.GetAllRecords()).PluginsRecords, r => r.PluginKey == plugin);
    }

    [Fact]
    public async Task Whitelist_is_imported_read_and_updated()
    {
        const string plugin = nameof(PluginType.AutodeskCloud);
        // Deleting first clears anything a failed earlier run left for this plug-in.
        await Get<IDeleteService>().Delete(plugin);
        await Get<IAddCredentialService>().AddCredentialAsync(plugin, "Autodesk Cloud", "", false, false, false, new SampleRateOptions());
        var credentialId = (await Get<ICredentialService>().GetAllRecords()).PluginsRecords.Single(r => r.PluginKey == plugin).CredentialId;
        var tenants = Get<IListedTenantsService>();

        // The import starts a sync and may answer before it ends, so the loop reads again once a
        // second, at most 60 times, while a sync is in process.
        var imported = await tenants.ImportListedTenantsDataByCredentialId(credentialId);
        for (var i = 0; imported.IsSynchronizationInProcess && i < 60; i++)
        {
            await Task.Delay(1000);
            imported = await tenants.GetListedTenantsDataByCredentialId(credentialId);
        }
        // Available tenants come back as "id-name" strings.
        Assert.Equal(["t1-Acme", "t2-Globex"], imported.AvailableTenantData);

        await tenants.UpdateListedTenantsDataByCredentialId(credentialId, ["t2-Globex"]);
        // The update takes the listed "id-name" entry, and the read-back holds only the id part,
        // "t2".
        Assert.Equal(["t2"], (await tenants.GetListedTenantsDataByCredentialId(credentialId)).WhiteListedTenantContextId);
        await Get<IDeleteService>().Delete(plugin);
    }

    [Fact]
    public async Task Integrations_are_listed_and_deleted_by_their_url()
    {
        var integrations = Get<IIntegrationService>();
        // The agent must report developer mode for this test's integration calls.
        Assert.True(await integrations.IsDeveloperMode());
        await integrations.AddIntegration(new Integration { Name = "app.example", Url = "https://app.example.com/sites" });
        Assert.Contains(await integrations.GetIntegrations(), i => i.Name == "app.example");

        // Deletion goes through a MediatR command keyed by the integration's URL, not its name,
        // and answers with a bool.
        Assert.True(await Get<IMediator>().Send(new DeleteIntegrationCommand("https://app.example.com/sites")));
        Assert.DoesNotContain(await integrations.GetIntegrations(), i => i.Name == "app.example");
    }

    [Fact]
    public async Task Failures_come_back_as_the_services_answers()
    {
        // The sync's own response is read (no throw); a credential or receiver that is not there
        // gives the failed results the screens show.
        Assert.False((await Get<ISynchronizeService>().SynchronizeAsync(999999)).Success);
        // Pausing a plug-in with no credential gives a "Pause failed" message instead of throwing.
        Assert.StartsWith("Pause failed", await Get<ICredentialService>().Pause(nameof(PluginType.Platform_LSF)));
        Assert.Equal(BrokerhubreceiverConnectionStatus.Failed, (await Get<IReceiverService>().CheckById(999999)).Status);
    }
}
