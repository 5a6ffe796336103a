/*
 * Exercises the agent-facing Service API over the shared host. It follows a sync job from creation
 * through chunk upload to failure, then covers the registration validator, the active-users
 * refresh, and the admin checks that wait for the agent's answer. The static helpers
 * SyncDefinition, Job, NewJob and Upload build the payloads an agent would send, and the scan
 * pipeline tests reuse them. Each test registers its own agent under a random name, so tests
 * running on the shared Service do not see each other's jobs.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(ServiceCollection.Name)]
public class AgentApiTests(ServiceHost host)
{
    /// <summary>The sync definition as the agent reads it from the Service.</summary>
    public static async Task<JsonNode> SyncDefinition(ServiceHost host, int agent, int syncDef) =>
        (await host.Get($"api/agent/{agent}/syncDef"))["items"].AsArray().Single(s => (int)s["syncDefId"] == syncDef);

    /// <summary>
    /// JobId 0 asks the Service to create a job, and TotalChunksFromAgent is the chunk count the
    /// agent declares, which the missing-chunks listing is measured against.
    /// </summary>
    public static object Job(int job, int agent, JsonNode sync, SyncJobStatus status, int chunks = 0) =>
        new { JobId = job, AgentId = agent, SyncDefData = sync, Status = (int)status, TotalChunksFromAgent = chunks };

    /// <summary>
    /// newObjectId is the id the Service assigned to the created job.
    /// </summary>
    public static async Task<int> NewJob(ServiceHost host, int agent, int syncDef) =>
        (int)(await host.Post("api/agent/syncJob", Job(0, agent, await SyncDefinition(host, agent, syncDef), SyncJobStatus.JobCreated)))["newObjectId"];

    public static async Task<JsonNode> Upload(ServiceHost host, int job, int chunk, byte[] data)
    {
        var content = new ByteArrayContent(data);
        content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // The bytes go raw as octet-stream, addressed by the job and chunk number in the route.
        return await host.Json(await host.Client.PostAsync($"api/agent/entity/{job}/{chunk}", content));
    }

    /// <summary>
    /// The agent's side of a sync: its config, sync definitions and running jobs, a job created, a chunk
    /// uploaded with the missing ones listed, the job failed (into the sync history and its exports),
    /// a sync-now job listed (set through ISyncNowWorker: no route of the code calls it).
    /// </summary>
    [Fact]
    public async Task SyncJobs()
    {
        // A random suffix keeps this agent apart from others on the Service the tests share.
        var name = "ag" + Guid.NewGuid().ToString("N")[..6];
        var (agent, _, syncDef) = await host.NewSync(name);
        Assert.Equal(name, (string)(await host.Get($"api/agent/config/{agent}"))["agent"]["agentName"]);
        var sync = await SyncDefinition(host, agent, syncDef);
        var running = $"api/agent/{agent}/syncDef/{syncDef}/runningJobs";
        Assert.False((bool)(await host.Get(running))["boolVal"]);
        var job = await NewJob(host, agent, syncDef);
        // Creating the job turns the definition's running flag on.
        Assert.True((bool)(await host.Get(running))["boolVal"]);
        // Three chunks are declared, so with only chunk 2 uploaded, chunks 1 and 3 are listed as
        // missing.
        Assert.False((bool)(await host.Post("api/agent/syncJob", Job(job, agent, sync, SyncJobStatus.Uploading, 3)))["hasError"]);
        Assert.False((bool)(await Upload(host, job, 2, new byte[] { 1, 2, 3 }))["hasError"]);
        // A second upload to a chunk number already received is refused.
        Assert.True((bool)(await Upload(host, job, 2, new byte[] { 1 }))["hasError"]);
        Assert.Equal(new[] { 1, 3 }, (await host.Get($"api/agent/entity/{job}/missingChunks"))["chunksNumbers"].AsArray().Select(n => (int)n));

        Assert.False((bool)(await host.Post("api/agent/syncJob/fail", new { JobId = job, AgentId = agent }))["hasError"]);
        // There is one history entry per status step the test drove, in that order.
        Assert.Equal(new[] { 1, 4, 13 }, (await host.Get($"api/admin/synchistory/{job}")).AsArray().Select(s => (int)s["status"]));
        Assert.Contains(job, (await host.Get("api/admin/synchistory?PageSize=500"))["items"].AsArray().Select(h => (int)h["jobId"]));
        Assert.Contains(name, await host.Client.GetStringAsync("api/admin/synchistory/export"));
        Assert.Contains("SaveFailedSyncJob", await host.Client.GetStringAsync($"api/admin/synchistory/{job}/export"));

        // The worker is resolved inside its own scope, which is disposed once the call completes.
        using (var scope = host.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ISyncNowWorker>().SyncNowForSyncDef(syncDef);
        Assert.Contains(syncDef, (await host.Get($"api/agent/{agent}/syncJob/syncNow"))["jobs"].AsArray().Select(j => (int)j["syncDefData"]["syncDefId"]));
    }

    /// <summary>A registration without the Service's host is refused with the validator's 400.</summary>
    [Fact]
    public async Task RegistrationWithoutHostRefused() => Assert.Equal(400, (int)(await host.Post("api/agent/config",
        new { AgentName = "nohost" + Guid.NewGuid().ToString("N")[..6], RequestIntervalSec = 30, LdapServiceHost = "", LdapServicePort = 8080, LogLevel = "Info" }))["statusCode"]);

    /// <summary>Active users come from the BravaTia server (stand-in) on a forced refresh; changed entities are listed.</summary>
    [Fact]
    public async Task ActiveObjectsAndChangedEntities()
    {
        // Sets the users the server will hand out, through a plain client on the server's own URL
        // rather than the Service's.
        await new HttpClient().PostAsJsonAsync(host.ServerUrl + "/stand-in/ldap/activeUsers", new[] { "alice", "bob" });
        var users = (await host.Get("api/agent/active/users/1"))["objects"].ToJsonString();
        Assert.Contains("alice", users);
        Assert.Contains("bob", users);
        Assert.False((bool)(await host.Get("api/agent/entity/changed"))["hasError"]);
    }

    /// <summary>
    /// An admin's path and domain checks wait for the agent's answer: the agent reads the pending
    /// checks and posts its results, which the waiting requests return.
    /// </summary>
    [Fact]
    public async Task Checks()
    {
        var (agent, domain, _) = await host.NewSync("chk" + Guid.NewGuid().ToString("N")[..6]);
        // This request is not awaited yet, because it stays open until the agent posts a result
        // for it.
        var path = host.Client.GetAsync($"api/admin/check/path?agentId={agent}&domainId={domain}&path=ou%3Dpeople%2Cdc%3Dexample%2Cdc%3Dorg");
        var item = await Pending(agent, "items");
        item["isValid"] = true;
        Assert.False((bool)(await host.Post("api/agents/check/result/items", new { Items = new[] { item } }))["hasError"]);
        var checkedPath = await host.Json(await path);
        Assert.Equal(("ou=people,dc=example,dc=org", true), ((string)checkedPath["ldapPath"], (bool)checkedPath["checked"]));

        var check = host.Client.GetAsync($"api/admin/check/domain?CheckAgentId={agent}&DomainName=ldap%3A%2F%2F127.0.0.1&UserName=cn%3Dadmin&Password=admin&Type=2&Port=389");
        var pendingDomain = await Pending(agent, "domains");
        // The domain result carries valid and checked as the string 1, where the path result uses
        // a bool.
        pendingDomain["valid"] = "1";
        pendingDomain["checked"] = "1";
        Assert.False((bool)(await host.Post("api/agents/check/result/domains", new { Domains = new[] { pendingDomain } }))["hasError"]);
        Assert.True((bool)await host.Json(await check));
    }

    private async Task<JsonNode> Pending(int agent, string list)
    {
        // Polls the agent's pending checks until the named list is non-empty, then returns a deep
        // copy of its first entry, because a node still attached to the fetched array could not be
        // placed into the array posted back.
        JsonArray pending = null;
        Assert.True(await ServiceHost.Eventually(async () => (pending = (await host.Get($"api/agents/check/{agent}"))[list]?.AsArray())?.Count > 0));
        return pending[0].DeepClone();
    }
}
