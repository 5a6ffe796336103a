using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using BravaTia.CloudBrokerAgent.Infrastructure.Jobs;
using BrokerHub;
using FluentValidation;
using Hangfire;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Broker.Tests;

/// <summary>
/// The agent's own host (fresh database) with the BrokerHub stand-in on a free local port, security on.
/// </summary>
public sealed class AgentFixture : IAsyncLifetime
{
    public WebApplication Hub { get; private set; }
    public string HubUrl { get; private set; }
    public WebApplicationFactory<Program> Agent { get; private set; }
    public HttpClient Api { get; private set; }
    public HttpClient HubClient { get; private set; }

    public async Task InitializeAsync()
    {
        // Port 0 lets the server choose a free port, and Hub.Urls holds the address it actually
        // bound only after StartAsync, so the hub has to be started before HubUrl can be read and
        // put into the agent's configuration.
        Hub = BrokerHubApp.Build(["--urls", "http://127.0.0.1:0", "--UseSecurity", "true"]);
        await Hub.StartAsync();
        HubUrl = Hub.Urls.First();
        HubClient = new HttpClient { BaseAddress = new Uri(HubUrl) };
        // The DB folder under the test's base directory is deleted before the agent host is built,
        // which gives the agent the fresh database the fixture's summary names.
        if (Directory.Exists(Path.Combine(AppContext.BaseDirectory, "DB")))
            Directory.Delete(Path.Combine(AppContext.BaseDirectory, "DB"), true);
        // WebApplicationFactory builds the host lazily, on the CreateClient call below, so these
        // in-memory settings are in place before the agent starts; VendorEndpoint sends the
        // plug-ins' vendor calls to the hub's /vendor routes.
        Agent = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) => c.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Plugins:VendorEndpoint"] = HubUrl + "/vendor",
            ["Plugins:PuppeteerOptions:PublishDelay"] = "1"
        })));
        Api = Agent.CreateClient(new() { BaseAddress = new Uri("http://localhost/api/v1/") });
        (await Api.PostAsJsonAsync("BrokerhubReceivers/brokerhubReceiver", new { Location = HubUrl + "/", ClientId = "agent", ClientSecret = Encryption.SafeEncrypt("secret") })).EnsureSuccessStatusCode();
    }

    public async Task DisposeAsync()
    {
        await Agent.DisposeAsync();
        await Hub.DisposeAsync();
    }

    /// <summary>
    /// Returns the JSON array the hub has recorded for one message kind such as "composite",
    /// "configuration" or "commandresults"; each call fetches the hub's current list again.
    /// </summary>
    public async Task<JsonArray> Received(string kind) => (await HubClient.GetFromJsonAsync<JsonNode>($"hub/received/{kind}")).AsArray();

    /// <summary>
    /// The id is taken from the first entry of the plug-in's credential list, so it is the id of
    /// the credential just added only when that list was empty before; the POST throws through
    /// EnsureSuccessStatusCode if the agent refuses the credential.
    /// </summary>
    public async Task<int> AddCredential(string pluginType)
    {
        (await Api.PostAsJsonAsync("Credentials", new { PluginType = pluginType, Description = pluginType, Credentials = new { }, IsEnabled = true, SampleRateOptions = new { SampleRate = "Hourly", HourlyIntervalMinutes = 60 } })).EnsureSuccessStatusCode();
        return (int)(await Api.GetFromJsonAsync<JsonNode>($"Credentials/plugins/{pluginType}"))["credentialsList"][0]["credentialId"];
    }

    /// <summary>The plug-in's credential, added on first use (one credential per plug-in type).</summary>
    public async Task<int> CredentialOf(string pluginType)
    {
        var list = (await Api.GetFromJsonAsync<JsonNode>($"Credentials/plugins/{pluginType}"))["credentialsList"].AsArray();
        // Since all tests share this fixture, an earlier test's credential is reused here, and a
        // test that deleted every credential of the plug-in makes the next call add a new one.
        return list.Count > 0 ? (int)list[0]["credentialId"] : await AddCredential(pluginType);
    }

    /// <summary>
    /// Runs the recurring Hangfire job with this id now instead of at its scheduled time; the job
    /// runs on Hangfire's workers and not inside this call, so callers follow it with Until.
    /// </summary>
    public void Trigger(string job) => Agent.Services.GetRequiredService<IRecurringJobManager>().Trigger(job);

    /// <summary>
    /// Calls done straight away and then every 500 ms, since the delay sits in the loop's step
    /// clause and only runs after a false result; with the default 60 seconds that is about 120
    /// checks before the test fails with the description.
    /// </summary>
    public async Task Until(Func<Task<bool>> done, string what, int seconds = 60)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; await Task.Delay(500))
            if (await done())
                return;
        Assert.Fail($"Timed out waiting for {what}");
    }
}

/// <summary>
/// xUnit runs this class's tests one after another against the one AgentFixture, so each test
/// either tidies up what it adds or copes with what earlier tests left behind.
/// </summary>
public class AgentHostTests(AgentFixture f) : IClassFixture<AgentFixture>
{
    private HttpClient Api => f.Api;

    private async Task<JsonNode> Get(string path) => await Api.GetFromJsonAsync<JsonNode>(path);

    /// <summary>
    /// EnsureSuccessStatusCode throws before the body is read, so an error reply fails the test
    /// here rather than producing an empty or error JSON node.
    /// </summary>
    private static async Task<JsonNode> Body(Task<HttpResponseMessage> call) => await (await call).EnsureSuccessStatusCode().Content.ReadFromJsonAsync<JsonNode>();

    [Fact]
    public async Task Receivers_are_kept_checked_and_removed()
    {
        // Entry 0 is the receiver that InitializeAsync registered, so this also checks that the
        // agent can reach the hub with the "agent" client.
        Assert.Equal("Ok", (string)(await Get("BrokerhubReceivers/GetAll"))[0]["connectionState"]);
        var second = new { Location = f.HubUrl + "/", ClientId = "second", ClientSecret = "" };
        Assert.Equal(0, (int)(await Body(Api.PostAsJsonAsync("BrokerhubReceivers/CheckConnection/ByData", second)))["status"]);
        (await Api.PostAsJsonAsync("BrokerhubReceivers/brokerhubReceiver", second)).EnsureSuccessStatusCode();
        // Index 1 assumes GetAll lists receivers in the order they were added, which makes the
        // second receiver follow the fixture's one.
        var id = (int)(await Get("BrokerhubReceivers/GetAll"))[1]["id"];
        (await Api.PutAsJsonAsync("BrokerhubReceivers/brokerhubReceiver", new { Id = id, second.Location, ClientId = "renamed", ClientSecret = "" })).EnsureSuccessStatusCode();
        Assert.Equal("renamed", (string)(await Get($"BrokerhubReceivers/brokerhubReceiver?receiverId={id}"))["clientId"]);
        Assert.Equal(0, (int)(await Body(Api.PostAsync($"BrokerhubReceivers/CheckConnection/ById?brokerHubReceiverId={id}", null)))["status"]);
        (await Api.PutAsJsonAsync("BrokerhubReceivers/chromedebug", true)).EnsureSuccessStatusCode();
        Assert.True(await Api.GetFromJsonAsync<bool>("BrokerhubReceivers/chromedebug"));
        Assert.False((bool)(await Get("BrokerhubReceivers/system"))["isCloudMode"]);
        Assert.Equal(30, (int)(await Get("BrokerhubReceivers/GetConfig"))["requestTimeoutSeconds"]);
        (await Api.SendAsync(new HttpRequestMessage(HttpMethod.Delete, "BrokerhubReceivers/brokerhubReceiver") { Content = JsonContent.Create(id) })).EnsureSuccessStatusCode();
        // Once the second receiver is deleted only the fixture's receiver is left, so later tests
        // that read entry 0 still find it.
        Assert.Single((await Get("BrokerhubReceivers/GetAll")).AsArray());
    }

    [Fact]
    public async Task Credentials_are_added_read_changed_paused_released_checked_and_deleted()
    {
        var id = await f.AddCredential("Platform_LSF");
        Assert.Equal("Platform_LSF", (string)(await Get($"Credentials/{id}"))["pluginType"]);
        Assert.Equal(id, (int)(await Get($"Credentials/dto/{id}"))["credentialsList"][0]["credentialId"]);
        Assert.Equal(id, (int)(await Get("Credentials/pluginbyname/Platform_LSF"))["credentialId"]);
        Assert.Empty((await Get("Credentials/pluginssso/Platform_LSF"))["options"].AsArray());
        (await Api.PutAsJsonAsync($"Credentials/{id}", new { PluginType = "Platform_LSF", Description = "renamed", Credentials = new { }, IsEnabled = true, SampleRateOptions = new { SampleRate = "Daily" } })).EnsureSuccessStatusCode();
        Assert.Equal("renamed", (string)(await Get($"Credentials/{id}"))["description"]);
        (await Api.PostAsync($"Credentials/{id}/pause", null)).EnsureSuccessStatusCode();
        // After the pause call the credential reads back with isRelease false; the release call
        // that follows is checked only through its success status.
        Assert.False((bool)(await Get($"Credentials/{id}"))["isRelease"]);
        (await Api.PostAsync($"Credentials/{id}/release", null)).EnsureSuccessStatusCode();
        Assert.NotNull((string)(await Get($"Credentials/{id}/sync/status"))["status"]);
        (await Api.PostAsJsonAsync($"Credentials/plugins/{id}/connection", new { VerificationCode = "1234" })).EnsureSuccessStatusCode();
        Assert.Contains((await Get("Credentials/records"))["pluginsRecords"].AsArray(), r => (string)r["pluginKey"] == "Platform_LSF");
        (await Api.DeleteAsync($"Credentials/{id}")).EnsureSuccessStatusCode();
        // A second credential is added and then removed together with any others by deleting by
        // plug-in type, which leaves no Platform_LSF credential for the tests that follow.
        await f.AddCredential("Platform_LSF");
        (await Api.DeleteAsync("Credentials/plugins/Platform_LSF")).EnsureSuccessStatusCode();
        Assert.Empty((await Get("Credentials/plugins/Platform_LSF"))["credentialsList"].AsArray());
    }

    [Fact]
    public async Task A_second_sync_within_a_minute_a_second_credential_of_a_plugin_and_one_without_credentials_are_refused()
    {
        var id = await f.AddCredential("CloudLicenseDataService");
        // Waiting until the first scan reports "Up" puts the manual sync request below inside the
        // one-minute window in which it is refused with 400.
        await f.Until(async () => (string)(await Get($"Credentials/{id}/sync/status"))["status"] == "Up", "the first scan");
        Assert.Equal(HttpStatusCode.BadRequest, (await Api.PostAsync($"Credentials/{id}/sync", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await Api.PostAsJsonAsync("Credentials", new { PluginType = "CloudLicenseDataService", Credentials = new { } })).StatusCode);
        // A body without a Credentials property is refused by validation with 400 and the
        // validator's message in errorMessage.
        var refused = await Api.PostAsJsonAsync("Credentials", new { PluginType = "Platform_LSF" });
        Assert.Equal((HttpStatusCode.BadRequest, "'Credentials' must not be empty."), (refused.StatusCode, (string)(await refused.Content.ReadFromJsonAsync<JsonNode>())["errorMessage"]));
    }

    [Fact]
    public async Task Scan_job_sends_configuration_composite_lac_and_usage_to_the_hub()
    {
        var id = await f.CredentialOf("AutodeskCloud");
        (await Api.PostAsJsonAsync("Credentials/protect", new { UserName = "admin", Password = Encryption.SafeEncrypt("pw"), PluginType = "AutodeskCloud" })).EnsureSuccessStatusCode();
        Assert.Equal("admin", (string)(await Get("Credentials/protect/AutodeskCloud"))["userName"]);
        Assert.Equal("admin", (string)(await Get($"Credentials/protectbyid/{id}"))["userName"]);
        // Polls until the hub has a composite message whose ServerInfo.LmType names the plug-in,
        // then expects a configuration message that mentions it too.
        await f.Until(async () => (await f.Received("composite")).Any(c => (string)c["ServerInfo"]["LmType"] == "AutodeskCloud"), "the composite message");
        Assert.Contains(await f.Received("configuration"), c => c.ToJsonString().Contains("AutodeskCloud"));
        await f.Until(async () => (await f.Received("lac")).Count > 0 && (await f.Received("usagereport")).Count > 0, "LAC and usage report");
        // The usage report's Data field is a string, so the check is a substring search for the
        // user alice.
        Assert.Contains("alice", (string)(await f.Received("usagereport"))[0]["Data"]);
    }

    [Fact]
    public async Task A_second_credential_of_a_database_plugin_resumes_from_its_own_last_scan()
    {
        var first = await f.CredentialOf("Platform_LSF");
        using var scope = f.Agent.Services.CreateScope();
        var persistor = scope.ServiceProvider.GetRequiredService<IPersistorService>();
        var second = persistor.GetCredentialById(first);
        // Resetting Id to 0 before AddCredential stores the copy as a new credential; the code
        // then reads second.Id back, which relies on AddCredential setting the new id on the
        // object.
        second.Id = 0;
        // Putting the copy's last update 90 minutes back means its scan covers only the licence
        // activity after that time, independent of the first credential's own history.
        second.ScanStatus.SetLastUpdate(DateTime.UtcNow.AddMinutes(-90));
        persistor.AddCredential(second, second.Customer);
        var credential = await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new GetCredentialByIdConvertedQuery(second.Id, second.Customer));
        var (server, _) = await scope.ServiceProvider.GetRequiredService<IPluginLicScannerWithLACWorker>().GetServerLicenseDataAsync(credential);
        (await Api.DeleteAsync("Credentials/plugins/Platform_LSF")).EnsureSuccessStatusCode();
        // Only alice took her licence (an hour ago) since the second credential's last scan.
        Assert.Equal(["alice"], server.Features.SelectMany(x => x.Allocations).Select(a => a.Name));
    }

    [Fact]
    public async Task A_scan_is_put_off_while_a_backend_browser_holds_the_profile()
    {
        var id = await f.CredentialOf("AutodeskCloud");
        using var scope = f.Agent.Services.CreateScope();
        var customer = scope.ServiceProvider.GetRequiredService<IPersistorService>().GetCredentialById(id).Customer;
        // A process named chrome on the backend's debugging port (ServiceRemoteDebuggingPorts) with the profile directory.
        var chrome = Path.Combine(Directory.CreateTempSubdirectory().FullName, "chrome");
        // A symbolic link named chrome to /bin/bash gives a process that is listed as chrome; this
        // needs a Unix host with /bin/bash.
        File.CreateSymbolicLink(chrome, "/bin/bash");
        // With bash -c, the arguments after the script become positional parameters that the
        // script ignores, so the process just sleeps while its command line carries
        // --user-data-dir=ChromeProfile and --remote-debugging-port=9223.
        using var backend = Process.Start(chrome, ["-c", "sleep 60; true", "--user-data-dir=ChromeProfile", "--remote-debugging-port=9223"]);
        try
        {
            // The job is cast to its concrete type to call ReportDataInquiryAsync directly and
            // synchronously, instead of going through Hangfire.
            await ((PluginScanDataInquiryJob)scope.ServiceProvider.GetRequiredService<IPluginScanDataInquiryJob>()).ReportDataInquiryAsync(id, customer, null);
        }
        finally
        {
            // Killing the process in finally keeps the sleeping process from outliving the test
            // when the inquiry throws.
            backend.Kill();
        }
        Assert.Contains(await f.Received("alert"), a => a.ToJsonString().Contains("backend session on Port 9223"));
    }

    [Fact]
    public async Task An_unknown_plugin_name_gets_no_other_plugins_credential_or_sso_options()
    {
        await f.CredentialOf("AutodeskCloud");
        // Although an AutodeskCloud credential exists, an unknown name gets 204 No Content and no
        // SSO options rather than another plug-in's data.
        Assert.Equal(HttpStatusCode.NoContent, (await Api.GetAsync("Credentials/pluginbyname/NoSuchPlugin")).StatusCode);
        Assert.Empty((await Get("Credentials/pluginssso/NoSuchPlugin"))["options"].AsArray());
    }

    [Fact]
    public async Task Tenant_white_list_is_imported_read_and_updated()
    {
        var id = await f.CredentialOf("AutodeskCloud");
        (await Api.PostAsync($"WhiteList/ImportByCredentialId/{id}", null)).EnsureSuccessStatusCode();
        // The null-conditional reads let the poll continue while the white-list query still
        // returns no body or no tenant list, until the import has delivered two tenants.
        await f.Until(async () => (await Get($"WhiteList/ByCredentialId/{id}"))?["availableTenantData"]?.AsArray().Count == 2, "the imported tenants");
        (await Api.PostAsJsonAsync($"WhiteList/UpdateByCredentialId/{id}", new[] { "t1-Acme" })).EnsureSuccessStatusCode();
        // The update sends the entry "t1-Acme" and the test expects "t1" as the stored
        // white-listed tenant context id.
        Assert.Equal("t1", (string)(await Get($"WhiteList/ByCredentialId/{id}"))["whiteListedTenantContextId"][0]);
    }

    [Fact]
    public async Task AI_usage_of_a_token_capable_plugin_reaches_the_hub()
    {
        await f.AddCredential("CursorAi");
        await f.Until(async () => (await f.Received("aiusage")).Any(), "the AI usage batch");
        var record = (await f.Received("aiusage"))[0]["Records"][0];
        // The first record of the first AI usage batch must carry provider "CursorAI", operating
        // mode "Proxy" and 1500 total tokens.
        Assert.Equal(("CursorAI", "Proxy", 1500), ((string)record["LLMProviderType"], (string)record["OperatingMode"], (int)record["TotalTokens"]));
    }

    [Theory]
    [InlineData("Autodesk Cloud", "SUCCESS")]
    [InlineData("Job Scheduler", "ERROR")]
    public async Task Deploy_LAC_rules_command_is_fetched_run_by_the_plugin_and_answered(string plugin, string status)
    {
        // The command's Id is the plug-in's display name, so "Autodesk Cloud" maps to the plug-in
        // whose credential exists and is expected to succeed, while "Job Scheduler" is expected to
        // come back as ERROR.
        await f.CredentialOf("AutodeskCloud");
        var data = System.Text.Json.JsonSerializer.Serialize(new { Id = "lac-1", Vendor = "Autodesk", Servers = new[] { new { Port = 443, ServerName = "acad" } }, Data = new { Allow = "alice" } });
        (await f.HubClient.PostAsJsonAsync("hub/commands", new { Id = plugin, GeneratedId = "g1", BrokerId = "b", HostName = "h", CommandKey = "deploy_lac_rule", PlugInType = plugin,
            CommandName = "BravaTia.BrokerClient.Models.LAC.DeployLacRulesCommand.DeployLacRulesCommand", CommandData = data })).EnsureSuccessStatusCode();
        f.Trigger("CloudBrokerGetCommandJob");
        JsonNode result = null;
        await f.Until(async () => { f.Trigger("CloudBrokerProcessCommandJob"); return (result = (await f.Received("commandresults")).FirstOrDefault(r => (string)r["Id"] == plugin)) != null; }, "the command result");
        Assert.Equal(status, (string)result["Status"]);
        if (status == "SUCCESS")
            Assert.Equal("alice", (string)(await f.Received("lac-autodeskcloud"))[0]["Data"]["Allow"]);
    }

    [Fact]
    public async Task An_agent_update_whose_installer_the_hub_lacks_keeps_the_installer_in_the_update_folder()
    {
        using var scope = f.Agent.Services.CreateScope();
        // A file with the installer's name is placed in the agent's update folder; the test then
        // expects the update command to end as ERROR with that file still there.
        var kept = Path.Combine(await scope.ServiceProvider.GetRequiredService<IMediator>().Send(new GetSaaSAgentUpdateLocationCommand()), "BravaTiaSaaSAgent_25.9.16.954.msi");
        await File.WriteAllBytesAsync(kept, [1, 2, 3]);
        (await f.HubClient.PostAsJsonAsync("hub/commands", new { Id = "update-1", GeneratedId = "g2", BrokerId = "b", HostName = "h", CommandKey = "Update_SaaSAgent_Command",
            PlugInType = "", CommandName = "Update_SaaSAgent_Command", CommandData = "" })).EnsureSuccessStatusCode();
        f.Trigger("CloudBrokerGetCommandJob");
        JsonNode result = null;
        await f.Until(async () => { f.Trigger("CloudBrokerProcessCommandJob"); return (result = (await f.Received("commandresults")).FirstOrDefault(r => (string)r["Id"] == "update-1")) != null; }, "the command result");
        Assert.Equal(("ERROR", true), ((string)result["Status"], File.Exists(kept)));
    }

    [Fact]
    public async Task Sends_to_a_hub_that_is_down_are_buffered_and_resent_when_it_is_back()
    {
        // With the hub offline, the configuration sent for the new credential cannot be delivered
        // and lands in the agent's buffer, which the next two assertions check.
        await f.HubClient.PostAsync("hub/offline/true", null);
        var id = await f.AddCredential("JobSchedulerPlugin");
        Assert.NotEmpty((await Get("Buffer/GetAll")).AsArray());
        Assert.True((int)(await Get("Buffer/GetAll/inBytes"))[0]["bufferMessageSize"] > 0);
        var configurations = (await f.Received("configuration")).Count;
        await f.HubClient.PostAsync("hub/offline/false", null);
        // The sync job is re-triggered on each poll until the buffer is empty, after which the hub
        // must have received more configuration messages than the count taken while it was
        // offline.
        await f.Until(async () => { f.Trigger("SynchronizeBufferMessagesJob"); return (await Get("Buffer/GetAll")).AsArray().Count == 0; }, "the buffer to empty");
        Assert.True((await f.Received("configuration")).Count > configurations);
        await f.HubClient.PostAsync("hub/offline/true", null);
        // For each way of clearing, ClearByReceiverId with receiver 1 and then ClearAll, updating
        // the credential while the hub is offline buffers a new message, and the clear call must
        // empty the buffer.
        foreach (var clear in new[] { new HttpRequestMessage(HttpMethod.Delete, "Buffer/ClearByReceiverId") { Content = JsonContent.Create(1) }, new(HttpMethod.Delete, "Buffer/ClearAll") })
        {
            (await Api.PutAsJsonAsync($"Credentials/{id}", new { PluginType = "JobSchedulerPlugin", Credentials = new { }, IsEnabled = true, SampleRateOptions = new { SampleRate = "FiveMinutes" } })).EnsureSuccessStatusCode();
            Assert.NotEmpty((await Get("Buffer/GetAll")).AsArray());
            (await Api.SendAsync(clear)).EnsureSuccessStatusCode();
            Assert.Empty((await Get("Buffer/GetAll")).AsArray());
        }

        // The hub is set back online so that later tests sharing the fixture can deliver their
        // messages.
        await f.HubClient.PostAsync("hub/offline/false", null);
    }

    [Fact]
    public async Task A_buffered_message_the_hub_answers_with_a_server_error_stays_buffered()
    {
        // From here the hub answers configuration messages with a server error, so the
        // configuration sent for the new credential stays in the buffer.
        await f.HubClient.PostAsync("hub/failing/configuration/true", null);
        await f.AddCredential("Platform_LSF");
        var buffered = (await Get("Buffer/GetAll")).AsArray().Select(m => (int)m["id"]).ToList();
        Assert.NotEmpty(buffered);
        var receiverId = (int)(await Get("BrokerhubReceivers/GetAll"))[0]["id"];
        (await Api.PostAsync($"BrokerhubReceivers/CheckConnection/ById?brokerHubReceiverId={receiverId}", null)).EnsureSuccessStatusCode();
        var kept = (await Get("Buffer/GetAll")).AsArray().Select(m => (int)m["id"]).ToList();
        await f.HubClient.PostAsync("hub/failing/configuration/false", null);
        (await Api.DeleteAsync("Credentials/plugins/Platform_LSF")).EnsureSuccessStatusCode();
        Assert.All(buffered, id => Assert.Contains(id, kept));
    }

    [Fact]
    public async Task Integrations_are_kept_and_their_runs_recorded()
    {
        Assert.True(await Api.GetFromJsonAsync<bool>("Integration/developer-mode"));
        var id = (int)(await Body(Api.PostAsJsonAsync("Integration", new { Name = "jira", Url = "http://127.0.0.1:5300" })))["id"];
        (await Api.PutAsJsonAsync($"Integration/{id}", new { Name = "jira", Url = "http://127.0.0.1:5301" })).EnsureSuccessStatusCode();
        (await Api.PatchAsJsonAsync($"Integration/{id}/last-run", new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc))).EnsureSuccessStatusCode();
        (await Api.PatchAsync($"Integration/{id}/execution-count", null)).EnsureSuccessStatusCode();
        (await Api.PatchAsJsonAsync($"Integration/{id}/error", "boom")).EnsureSuccessStatusCode();
        var kept = await Get($"Integration/{id}");
        // The stored integration must show the changed URL, the error text and the year of the
        // last-run time that was sent.
        Assert.Equal(("http://127.0.0.1:5301", "boom", 2026), ((string)kept["url"], (string)kept["lastError"], ((DateTime)kept["lastRun"]).Year));
        (await Api.DeleteAsync($"Integration/{id}")).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NotFound, (await Api.GetAsync($"Integration/{id}")).StatusCode);
    }

    [Fact]
    public async Task Plugin_details_local_storage_and_jobs_are_listed()
    {
        Assert.Equal(5, (await Get("Generics/plugins/details")).AsArray().Count);
        var present = (await Get("Credentials/records"))["pluginsRecords"].AsArray().Count;
        // The list of plug-ins not yet present is the five plug-in details minus those that have
        // records, so with three present it holds two.
        Assert.Equal(5 - present, (await Get("Generics/plugins/exceptalreadypresent")).AsArray().Count);
        Assert.EndsWith("LocalStorage", await Api.GetStringAsync("Generics/LocalStoragePath/details"));
        Assert.Contains((await Get("Job/JobsInfo")).AsArray(), j => (string)j["jobId"] == "SynchronizeBufferMessagesJob");
    }

    [Theory]
    [InlineData("{\"Url\":\"x\"}", true)]
    [InlineData("\"text\"", false)]
    [InlineData("[1]", false)]
    public void Credentials_must_be_a_JSON_object(string credentials, bool valid)
    {
        using var scope = f.Agent.Services.CreateScope();
        var validator = scope.ServiceProvider.GetRequiredService<IValidator<CredentialsDto>>();
        // Credentials is set from a parsed JsonElement, so the validator sees the JSON kind: an
        // object is valid, while a string or an array is not.
        var dto = new CredentialsDto { Credentials = System.Text.Json.JsonDocument.Parse(credentials).RootElement };
        Assert.Equal(valid, validator.Validate(dto).IsValid);
    }
}
