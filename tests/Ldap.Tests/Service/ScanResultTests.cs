using System.Text.Json.Nodes;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Service.Workers;
using MySqlConnector;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(ServiceCollection.Name)]
public class ScanResultTests(ServiceHost host)
{
    /// <summary>Runs one of the Service's scheduled jobs now, on the scheduler the Service started for it (on premise one per job).</summary>
    public static async Task Run(string job, string schedulerName = null)
    {
        var key = new JobKey(job, JobKeys.DefaultGroupName);
        IScheduler scheduler = null;
        Assert.True(await ServiceHost.Eventually(async () => (scheduler = SchedulerRepository.Instance.Lookup(schedulerName ?? job)) != null && await scheduler.CheckExists(key)));
        await scheduler.TriggerJob(key);
    }

    private static LdapEntity User(string uid)
    {
        var entity = new LdapEntity { Name = uid, LdapUniqueId = $"uid={uid},ou=people,dc=example,dc=org", EntityType = LdapEntityType.User, ShouldBeSync = '1' };
        entity.SyncEntities.Add(new LdapSyncEntity { Path = entity.LdapUniqueId, Entity = entity, ShouldBeSync = '1' });
        return entity;
    }

    /// <summary>
    /// The agent's scan reaches the BravaTia server: ScanResultJob joins the uploaded chunks,
    /// deserializes them, saves the structure as entities and relations, sends the structure result in
    /// chunks, and finishes the job when the server hands it back; each status step is in the history.
    /// </summary>
    [Fact]
    public async Task ScanResultPipeline()
    {
        var name = "scan" + Guid.NewGuid().ToString("N")[..6];
        var (agent, _, syncDef) = await host.NewSync(name);
        var sync = await AgentApiTests.SyncDefinition(host, agent, syncDef);
        var job = await AgentApiTests.NewJob(host, agent, syncDef);
        var alice = User(name + "alice");
        var data = Utils.ObjectToByteArray(new SyncScanResult(new List<LdapEntity> { alice, User(name + "bob") },
            new Dictionary<string, Dictionary<string, string>> { [alice.LdapUniqueId] = new() { ["mail"] = "alice@example.org" } }));
        await host.Post("api/agent/syncJob", AgentApiTests.Job(job, agent, sync, SyncJobStatus.Uploading, 2));
        await AgentApiTests.Upload(host, job, 1, data[..(data.Length / 2)]);
        await AgentApiTests.Upload(host, job, 2, data[(data.Length / 2)..]);
        await host.Post("api/agent/syncJob", AgentApiTests.Job(job, agent, sync, SyncJobStatus.Success, 2));

        await Run("ScanResultJob");
        JsonArray chunks = null;
        string structureJson = null;
        Assert.True(await ServiceHost.Eventually(async () => (chunks = (await host.StandIn())["structureResults"][job.ToString()]?.AsArray()) is { Count: > 0 }
            && (int)chunks[^1]["Type"] == (int)ChunkType.End && chunks.Count == (int)chunks[0]["TotalChunks"]
            // The stand-in's store is process-wide: a job of that number from another test's Service may stand there first.
            && (structureJson = string.Concat(chunks.Select(c => (string)c["StringData"]))).Contains(name)));
        var structure = JsonNode.Parse(structureJson);
        Assert.Equal(new[] { name + "alice", name + "bob" }, structure["NewEntities"].AsArray().Select(e => (string)e["Name"]).Order());
        Assert.Contains("alice@example.org", (await host.Get($"api/jalderen/entities")).ToJsonString());

        await host.Client.PatchAsync($"api/jalderen/jobs/{job}/{(int)SyncJobStatus.WaitingJALDERENForServerCreation}", null);
        await Run("ScanResultJob");
        Assert.True(await ServiceHost.Eventually(async () => !(bool)(await host.Get($"api/agent/{agent}/syncDef/{syncDef}/runningJobs"))["boolVal"]));
        Assert.Equal(new[] { 1, 4, 5, 6, 7, 8, 9, 10 }, (await host.Get($"api/admin/synchistory/{job}")).AsArray().Select(s => (int)s["status"]).Distinct());
        Assert.NotNull((string)(await host.Get($"api/admin/syncDef/{syncDef}"))["recentSyncUtc"]);
    }

    /// <summary>
    /// A job left unchanged for a day: FailedSyncCleanupJob fails it (FailedOnServer in its history),
    /// CleanupJob deletes it as expired.
    /// </summary>
    [Theory]
    [InlineData("FailedSyncCleanupJob", true)]
    [InlineData("CleanupJob", false)]
    public async Task StaleJobCleaned(string cleanup, bool failed)
    {
        var (agent, _, syncDef) = await host.NewSync(cleanup + Guid.NewGuid().ToString("N")[..6]);
        var job = await AgentApiTests.NewJob(host, agent, syncDef);
        await using (var connection = new MySqlConnection($"Server=127.0.0.1;User ID=bravatia;Password=bravatia;SslMode=None;Database=ldap_db_{host.Customer}"))
        {
            await connection.OpenAsync();
            var age = new MySqlCommand("UPDATE t_sync_jobs SET job_update_date = @date WHERE JobId = @job", connection);
            age.Parameters.AddWithValue("@date", DateTime.UtcNow.AddHours(-25));
            age.Parameters.AddWithValue("@job", job);
            await age.ExecuteNonQueryAsync();
        }

        await Run(cleanup);
        Assert.True(await ServiceHost.Eventually(async () => !(bool)(await host.Get($"api/agent/{agent}/syncDef/{syncDef}/runningJobs"))["boolVal"]));
        Assert.Equal(failed, (await host.Get($"api/admin/synchistory/{job}")).AsArray().Any(s => (int)s["status"] == (int)SyncJobStatus.FailedOnServer));
    }
}
