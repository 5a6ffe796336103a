/*
 * Tests the LDAP agent's jobs end to end. Most tests register an agent on the shared AgentHost
 * Service and start an AgentProcess pointed at its port. They then create domains and sync
 * definitions through the admin API and check the stored entities the Service returns. Some go
 * through the Service, which forwards sync-now, path and domain checks to the agent. Others call
 * the agent's UI pages, or its job classes directly with a configuration built here. Sync
 * definitions default to a cycle three days ahead, so the scheduler only runs the ones a test
 * means to run.
 */
using System.Net.Http.Json;
using BravaTia.Ldap.Agent.Jobs;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Agent.Workers;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.SyncDefinition;
using Ldap.Tests.Cloud;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using NLog;
using Xunit;

namespace Ldap.Tests.Agent;

/// <summary>The agent's jobs, each from a started agent against the started Service.</summary>
[Collection(AgentCollection.Name)]
public class AgentJobsTests(AgentHost host) : IClassFixture<CloudDirectoriesFixture>
{
    /// <summary>
    /// WeekDay is DayOfWeek plus one, so Sunday gives 1 and Saturday 7. For example, Monday 14:05
    /// UTC gives hour 14, minute 5, WeekDay 2.
    /// </summary>
    private static object Weekly(DateTime utc) =>
        new { Type = 1, Intervals = new[] { new { StartTimeHours = utc.Hour, StartTimeMinutes = utc.Minute, WeekDay = (int)utc.DayOfWeek + 1 } } };

    /// <summary>
    /// AttributesToSync is a semicolon-separated list. The default cycle is three days ahead, so
    /// scheduled runs stay out of the way of sync-now tests.
    /// </summary>
    private Task<int> SyncDef(int agentId, int domainId, string name, object extra = null) => host.Create("api/admin/syncDef", new
    {
        DomainId = domainId, AgentId = agentId, Name = name, Enabled = true, SyncType = 4, FlatFixGroupName = name, AttributesToSync = "mail;cn",
        StartNodePath = "LDAP://127.0.0.1:389/dc=bravatia,dc=test", ObjectNameAttribute = "uid", Cycle = extra ?? Weekly(DateTime.UtcNow.AddDays(3))
    });

    [Fact]
    public async Task Agent_registers_and_follows_the_status_the_admin_sets()
    {
        // Started without an agent id, the agent registers itself; the id is read from its config
        // until it is no longer 0.
        using var agent = new AgentProcess(host.Port);
        var id = 0;
        // The lambda assigns id as a side effect, so the last poll leaves the registered id in it.
        Assert.True(await AgentHost.Eventually(() => Task.FromResult((id = (int?)agent.Config?["AgentId"] ?? 0) != 0)));
        Assert.Equal((string)agent.Config["AgentName"], (string)(await host.Get($"api/admin/agents/{id}"))["agentName"]);

        // Waiting for approval, approved (the agent schedules its sync jobs), disabled (it stops them).
        foreach (var status in new[] { 1, 2, 4 })
        {
            await host.Admin.PatchAsJsonAsync($"api/admin/agents/{id}", new { Status = status });
            // Each status set by the admin must show up in the agent's own config before the next
            // one is sent.
            Assert.True(await AgentHost.Eventually(() => Task.FromResult((int?)agent.Config?["Status"] == status)));
        }
        Assert.Contains("job MonitorSyncDefsJob scheduled", agent.Log);
        Assert.Contains("ProcessDisabledStatus exited", agent.Log);
    }

    [Fact]
    public async Task Sync_definition_is_scheduled_scanned_uploaded_and_stored()
    {
        var agentId = await host.RegisterAgent("scheduled");
        using var agent = new AgentProcess(host.Port, agentId);
        // A start one minute from now makes the agent's scheduler run this definition during the
        // test.
        await SyncDef(agentId, host.SlapdDomainId, "weekly", Weekly(DateTime.UtcNow.AddMinutes(1)));

        Assert.Superset(new HashSet<string> { "weekly", "alice", "bob", "carol" }, (await host.Entities("weekly")).ToHashSet());
    }

    [Fact]
    public async Task Sync_now_asked_on_the_Service_scans_the_NIS_domain_at_once()
    {
        var agentId = await host.RegisterAgent("syncnow");
        using var agent = new AgentProcess(host.Port, agentId);
        // Type 6 on port 22 with user nisagent is the NIS domain; it has no start node path, so
        // StartNodePath is empty.
        var domainId = await host.Create("api/admin/domains", new { DomainName = "localhost", UserName = "nisagent", Password = "bravatia", Type = 6, Port = 22 });
        var syncDefId = await host.Create("api/admin/syncDef", new
        {
            DomainId = domainId, AgentId = agentId, Name = "nis", Enabled = true, SyncType = 4, FlatFixGroupName = "nisflat", StartNodePath = "",
            ObjectNameAttribute = "username", Cycle = Weekly(DateTime.UtcNow.AddDays(3))
        });
        // The sync-now worker is resolved from a scope, since it is taken from the Service's
        // container and not created directly.
        using var scope = host.Services.CreateScope();

        Assert.False((await scope.ServiceProvider.GetRequiredService<ISyncNowWorker>().SyncNowForSyncDef(syncDefId)).HasError);
        // The group named by FlatFixGroupName is stored along with the scanned users.
        Assert.Superset(new HashSet<string> { "nisflat", "nisann", "nisben" }, (await host.Entities("nisflat")).ToHashSet());
    }

    [Theory]
    [InlineData(LdapServerType.Azure, "onPremisesSamAccountName", new[] { "alice", "bob", "carol", "dave", "erin" })]
    [InlineData(LdapServerType.Google, "primaryemail", new[] { "anna@bravatia.test", "ben@bravatia.test", "chris@bravatia.test", "dora@bravatia.test" })]
    [InlineData(LdapServerType.Okta, "login", new[] { "frank@bravatia.test", "gina@bravatia.test", "hugo@bravatia.test", "ida@bravatia.test" })]
    public async Task Cloud_directory_is_synced_through_its_connector_stored_and_its_tree_browsed(LdapServerType type, string nameAttribute, string[] users)
    {
        var agentId = await host.RegisterAgent("cloud" + type);
        using var agent = new AgentProcess(host.Port, agentId);
        // The fixture's domain data supplies the tenant, client and secret for this cloud type;
        // the name attribute differs per type.
        var domain = CloudDirectoriesFixture.SyncDef(type, "").Domain;
        var domainId = await host.Create("api/admin/domains", new { domain.DomainName, domain.UserName, domain.TenantId, domain.ClientId, domain.ClientSecret, Type = (int)type });
        var syncDefId = await host.Create("api/admin/syncDef", new
        {
            DomainId = domainId, AgentId = agentId, Name = "cloud" + type, Enabled = true, SyncType = 4, FlatFixGroupName = "flat" + type, StartNodePath = "", AttributesToSync = nameAttribute,
            ObjectNameAttribute = nameAttribute, Cycle = Weekly(DateTime.UtcNow.AddDays(3))
        });
        using var scope = host.Services.CreateScope();

        Assert.False((await scope.ServiceProvider.GetRequiredService<ISyncNowWorker>().SyncNowForSyncDef(syncDefId)).HasError);
        Assert.Superset(users.Append("flat" + type).ToHashSet(), (await host.Entities("flat" + type)).ToHashSet());
        // An empty path asks about the directory root, which must be reported valid for each cloud
        // type.
        Assert.True((bool)(await host.Get($"api/admin/check/path?agentId={agentId}&domainId={domainId}&path="))["isValid"]);
    }

    [Fact]
    public async Task Path_and_domain_checks_asked_on_the_Service_are_answered_from_slapd()
    {
        var agentId = await host.RegisterAgent("checks");
        using var agent = new AgentProcess(host.Port, agentId);

        // The path is the percent-encoded form of ou=People,dc=bravatia,dc=test.
        var item = await host.Get($"api/admin/check/path?agentId={agentId}&domainId={host.SlapdDomainId}&path=ou%3DPeople%2Cdc%3Dbravatia%2Cdc%3Dtest");
        Assert.True((bool)item["isValid"]);
        // Type 2 on port 389 checks the slapd domain with its admin bind; the answer is the bare
        // JSON literal true.
        Assert.Equal("true", (await host.Get($"api/admin/check/domain?CheckAgentId={agentId}&DomainName=127.0.0.1&UserName=cn%3Dadmin%2Cdc%3Dbravatia%2Cdc%3Dtest&Password=bravatia&Port=389&Type=2")).ToJsonString());
    }

    [Fact]
    public async Task Home_page_saves_the_config_registers_uploads_and_enables()
    {
        // Started with 0 as the Service port, so the agent only registers once the home page saves
        // the real one.
        using var agent = new AgentProcess(0);
        using var ui = agent.Ui;
        // Connection errors count as not ready while the UI starts; the root page answering "This
        // page is not available" is the ready signal.
        Assert.True(await AgentHost.Eventually(async () => { try { return await ui.GetStringAsync("") == "This page is not available"; } catch (HttpRequestException) { return false; } }));

        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["TbAgentName"] = "home" + agent.UiPort, ["TbAgentDescription"] = "from the page", ["TbServiceHost"] = "127.0.0.1", ["TbServicePort"] = host.Port.ToString(),
            ["TbRequestIntervalSec"] = "5", ["TbUIPort"] = agent.UiPort.ToString()
        });
        Assert.Equal("Data saved and registered successfully", await (await ui.PostAsync("Home/SaveConfig", form)).Content.ReadAsStringAsync());
        var first = (int)agent.Config["AgentId"];
        Assert.Equal("from the page", (string)(await host.Get($"api/admin/agents/{first}"))["agentDescription"]);

        // The admin deletes the agent on the Service (its record, kept as Deleting, is renamed here so
        // that the name is free again); Enable then registers it anew.
        await host.Admin.DeleteAsync($"api/admin/agents/{first}");
        // Renaming the deleted record frees its name, so Enable can register the agent again under
        // a new id.
        await host.Admin.PatchAsJsonAsync($"api/admin/agents/{first}", new { AgentName = "deleted" + agent.UiPort });
        Assert.Equal("Enabled successfully. Current status of agent = New", await ui.GetStringAsync("Home/Enable"));
        Assert.NotEqual(first, (int)agent.Config["AgentId"]);
        Assert.Equal("Changes applied successfully", await ui.GetStringAsync("Home/EnableOnCheck?param=on"));
        await ui.GetAsync("Home/EnableAgent");
        // After EnableAgent both AgentId and Status read 0 in the agent's config.
        Assert.Equal((0, 0), ((int)agent.Config["AgentId"], (int)agent.Config["Status"]));

        // Only a .pfx file is accepted; the accepted three bytes must be written as agent.pfx in
        // the agent's folder.
        foreach (var (file, answer) in new[] { ("agent.pfx", "File uploaded successfully"), ("agent.txt", "Extension of file uploaded must be .pfx") })
        {
            var upload = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "files", file } };
            Assert.Equal(answer, await (await ui.PostAsync("Home/Upload", upload)).Content.ReadAsStringAsync());
        }
        Assert.Equal(3, new FileInfo(Path.Combine(agent.Dir, "agent.pfx")).Length);
    }

    [Fact]
    public async Task Scan_result_goes_up_in_chunks_and_a_chunk_the_Service_misses_is_sent_again()
    {
        var agentId = await host.RegisterAgent("chunks");
        var syncDefId = await SyncDef(agentId, host.SlapdDomainId, "chunked");
        var jwt = Path.GetTempFileName();
        // A chunk size of 1 splits the scan into many chunks. The temp JWT file keeps this direct
        // job run apart from the agent's own token file.
        var conf = new AgentConfigApp(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AgentHost.Root, "043_BravaTiaLdapAgent", "appsettings.json"))
            .AddInMemoryCollection(new Dictionary<string, string> { ["Settings:JwtFilePath"] = jwt, ["Settings:DataChunkSize"] = "1" }).Build());
        var agent = new LdapAgentConfig { AgentId = agentId, LdapServiceHost = "127.0.0.1", LdapServicePort = host.Port };
        var syncDef = new SyncDef
        {
            SyncDefId = syncDefId, Name = "chunked", Domain = SyncLogicTests.Slapd(), StartNodePath = "LDAP://127.0.0.1:389/dc=bravatia,dc=test",
            ObjectNameAttribute = "uid", SyncType = (int)LdapSyncType.FlatFix, FlatFixGroupName = "chunked", AttributesToSync = "mail;cn"
        };
        var job = new LdapSyncJob(new HttpHelper()) { CurrentExecutingJobName = "job" + syncDefId };
        var jobData = new SyncJobData { AgentId = agentId, SyncDefData = syncDef };
        // The Requested status creates the job record on the Service; its newObjectId becomes the
        // JobId the chunks are stored under.
        var created = await job.UpdateJobStatus(jobData, agent, conf, SyncJobStatus.Requested, true);
        jobData.JobId = (int)(await AgentHost.Json(created))["newObjectId"];
        var scan = new SyncWorker(LogManager.GetCurrentClassLogger(), syncDef, null, conf).Synchronize();

        var sent = await job.SendScanResultByByteChunks(scan, agent, conf, jobData);
        Assert.True(sent.ChunksCount > 2);
        await using (var db = new MySqlConnection($"Server=127.0.0.1;User ID=bravatia;Password=bravatia;Database={host.Database}"))
        {
            await db.OpenAsync();
            // Removing exactly one stored chunk makes the Service miss chunk 2 when the job
            // reports success.
            var delete = new MySqlCommand("DELETE FROM t_scan_result WHERE job_id = @job AND chunk_number = 2", db);
            delete.Parameters.AddWithValue("@job", jobData.JobId);
            Assert.Equal(1, await delete.ExecuteNonQueryAsync());
        }
        // Reporting Success is expected to make the Service ask for the missing chunk again, so
        // all users still end up stored.
        await job.UpdateJobStatus(jobData, agent, conf, SyncJobStatus.Success, true);

        Assert.Superset(new HashSet<string> { "chunked", "alice", "bob", "carol" }, (await host.Entities("chunked")).ToHashSet());
        File.Delete(jwt);
    }
}
