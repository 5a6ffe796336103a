// The desktop UI's jobs, done through 044's services (registered as the UI's App registers them)
// against the started Cloud Broker Agent: `dotnet run -- [agent URL] [hub URL]`, by default
// http://127.0.0.1:7572 and the BrokerHub stand-in on http://127.0.0.1:5200.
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

// The first and second arguments override the agent and hub URLs; ElementAtOrDefault gives null
// for an argument that is missing, so the default applies.
var agentUrl = args.ElementAtOrDefault(0) ?? "http://127.0.0.1:7572";
var hubUrl = args.ElementAtOrDefault(1) ?? "http://127.0.0.1:5200";
// Every service is a singleton, so each Get call below shares one instance and its state.
// ApiSettings.BaseUrl points ApiService at the agent, and AutoMapper scans the UI core and plug-in
// assemblies for profiles.
var services = new ServiceCollection()
    .AddLogging()
    .Configure<ApiSettings>(o => o.BaseUrl = agentUrl)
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
// GetRequiredService throws if a type was never registered above.
T Get<T>() => services.GetRequiredService<T>();
// The job label is padded to 28 characters, left-aligned, so the results line up in one column.
void Show(string job, object result) => Console.WriteLine($"{job,-28} {result}");

// Settings screen: receivers.
var receivers = Get<IReceiverService>();
// The client secret is stored only in its SafeEncrypt form.
Show("add receiver", await receivers.Save(new BrokerHubReceiverDto { Location = hubUrl, ClientId = "ui-example", ClientSecret = Encryption.SafeEncrypt("secret") }));
// Last with a predicate throws if no receiver has this ClientId; when earlier runs left several,
// it takes the last one that GetAll lists.
var receiver = (await receivers.GetAll()).Last(r => r.ClientId == "ui-example");
// The saved receiver is checked twice: once by its id, and once by sending its data.
Show("check connection by id", (await receivers.CheckById(receiver.Id!.Value)).Status);
Show("check connection by data", (await receivers.CheckByData(receiver)).Status);
receiver.BufferSizeInMb = 5;
Show("edit receiver", await receivers.Update(receiver));
// Reading the receiver back shows whether the buffer size of 5 MB was saved by Update.
Show("receiver by id", $"buffer {(await receivers.GetById(receiver.Id.Value)).BufferSizeInMb} MB");
Show("Chrome debug on", await receivers.UpdateChromeEnabled(true));
Show("Chrome debug", await receivers.GetChromeDebug());
// The result is not shown; this switches Chrome debug off again after the check above.
await receivers.UpdateChromeEnabled(false);
Show("clear buffer", await receivers.ClearBufferByReceiverId(receiver.Id.Value));

// Monitored services screen: one service (plug-in) through its life.
const string plugin = nameof(PluginType.AutodeskCloud);
var generic = Get<IGenericPluginsService>();
var credentials = Get<ICredentialService>();
Show("plug-ins", string.Join(", ", (await generic.GetGenericPluginDetails()).Select(p => p.PluginKey)));
Show("local storage path", await generic.GetLocalStoragePathDetails());
// Clears any earlier service for this plug-in so the add below starts fresh; the result is not
// shown.
await Get<IDeleteService>().Delete(plugin);
Show("add service", await Get<IAddCredentialService>().AddCredentialAsync(plugin, "Autodesk Cloud", "", true, true, true, new SampleRateOptions()));
// Single throws unless exactly one record has this key.
var record = (await credentials.GetAllRecords()).PluginsRecords.Single(r => r.PluginKey == plugin);
Show("records", $"{record.PluginName}: credential {record.CredentialId}, {record.Status.Status}");
Show("pause", await credentials.Pause(plugin));
Show("release", await credentials.Release(plugin));
var credential = await credentials.GetByIdCredentialData(record.CredentialId);
// The with expression copies the credential with only LACEnabled changed, and that copy is saved.
await credentials.UpdateCredentialsData(record.CredentialId, credential with { LACEnabled = false });
Show("update (LAC off)", (await credentials.GetByIdCredentialData(record.CredentialId)).LACEnabled);
var scanned = new TaskCompletionSource<ScanStatusDto>();
// The first status other than Unknown completes the task; TrySetResult makes later callbacks
// harmless.
Get<ICredentialStatusPollingService>().Subscribe(record.CredentialId.ToString(), 2, s => { if (s.Status != SyncStatus.Unknown) scanned.TrySetResult(s); });
// WaitAsync throws a TimeoutException if no status arrives within two minutes.
var status = await scanned.Task.WaitAsync(TimeSpan.FromMinutes(2));
Show("scan status (polled)", $"{status.Status}: {status.Message}");
var sync = await Get<ISynchronizeService>().SynchronizeAsync(record.CredentialId);
Show("sync now", sync.Success ? "started" : sync.ErrorMessage);
Show("protected login", await credentials.AddUpdateProtectCredentialsData(new ProtectCredentialsDto { UserName = "user", Password = Encryption.SafeEncrypt("password"), PluginType = PluginType.AutodeskCloud }));
Show("protected login read", (await credentials.GetProtectCredentialDataPlugin(plugin)).UserName);
var troubleshoot = await Get<ITroubleshootService>().TroubleshootAsync(plugin);
// The plug-in from troubleshooting is called directly, verbose, with an empty account URL.
Show("troubleshoot (features)", string.Join(", ", (await troubleshoot.Plugin.GetFeaturesAsync(true, "user", "password", "")).Select(f => f.Name)));

// Whitelist dialog.
var tenants = Get<IListedTenantsService>();
var listed = await tenants.ImportListedTenantsDataByCredentialId(record.CredentialId);
// Polls once a second while the import runs, up to 120 tries (about two minutes), then goes on
// with the last data read.
for (var i = 0; listed.IsSynchronizationInProcess && i < 120; i++)
{
    await Task.Delay(1000);
    listed = await tenants.GetListedTenantsDataByCredentialId(record.CredentialId);
}
Show("tenants imported", string.Join(", ", listed.AvailableTenantData));
// Whitelists only the first available tenant; with no tenants, Take(1) gives an empty list.
await tenants.UpdateListedTenantsDataByCredentialId(record.CredentialId, listed.AvailableTenantData.Take(1).ToList());
Show("whitelist", string.Join(", ", (await tenants.GetListedTenantsDataByCredentialId(record.CredentialId)).WhiteListedTenantData));
Show("delete service", await Get<IDeleteService>().Delete(plugin));

// Integration screen.
var integrations = Get<IIntegrationService>();
Show("developer mode", await integrations.IsDeveloperMode());
await integrations.AddIntegration(new Integration { Name = "app.example", Url = "https://app.example.com" });
Show("integrations", string.Join(", ", (await integrations.GetIntegrations()).Select(i => $"{i.Name} ({i.Url})")));
// Deletion goes through MediatR, which AddCoreMediatR registered, and finds the integration by its
// URL.
Show("delete integration", await Get<IMediator>().Send(new DeleteIntegrationCommand("https://app.example.com")));

// Removes the receiver this run created, last, after the services that used it.
Show("delete receiver", await receivers.Delete(receiver.Id));
