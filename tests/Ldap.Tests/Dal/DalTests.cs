/*
 * Integration tests of the DAL repositories against the database supplied by LdapDbFixture, one
 * instance shared by every test in the class. NewSyncDef and NewJob insert an agent, domain, sync
 * definition and job and return their ids. Each test therefore builds its own rows and asserts on
 * those ids instead of on table totals. The tests cover the connection check, filtered and paged
 * lists, cascading deletes, claiming jobs by status, scan-result chunks, check requests, active
 * objects, config rows and entity batches.
 */
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal.DataAccess;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.SyncDefinition;
using NSubstitute;
using Xunit;

namespace Ldap.Tests.Dal;

/// <summary>The DAL queries the Service's jobs rest on, on one customer database.</summary>
public class DalTests(LdapDbFixture db) : IClassFixture<LdapDbFixture>
{
    /// <summary>
    /// Every page request in this class uses 25 rows.
    /// </summary>
    private static PaginatedRequestParameters Page(int number) => new() { PageNumber = number, PageSize = 25 };

    /// <summary>
    /// An id passed in reuses that agent or domain, so two definitions can share one. The name
    /// combines both ids, so agent 4 with domain 7 gives "Sync4x7".
    /// </summary>
    private async Task<(int agent, int domain, int syncDef)> NewSyncDef(int? agentId = null, int? domainId = null)
    {
        var agent = agentId ?? await db.Get<IDalAgent>().AddAgentAsync(new LdapAgentConfig { AgentName = "agent", Status = AgentStatus.WaitingForApproval });
        var domain = domainId ?? await db.Get<IDalDomains>().AddNewDomainAsync(new LdapDomain { DomainName = "dom", Type = LdapServerType.ActiveDirectory });
        var syncDef = await db.Get<IDalSyncDef>().AddNewSyncDef(new SyncDef
        {
            Name = $"Sync{agent}x{domain}", Enabled = '1',
            Agent = new LdapAgentConfig { AgentId = agent }, Domain = new LdapDomain { DomainId = domain }
        });
        return (agent, domain, syncDef);
    }

    /// <summary>
    /// The job refers to its sync definition by id only.
    /// </summary>
    private async Task<int> NewJob(int syncDef, SyncJobStatus status) =>
        await db.Get<IDalSyncJob>().AddNewJobAsync(new SyncJobData { SyncDefData = new SyncDef { SyncDefId = syncDef }, Status = status });

    /// <summary>The config worker's DB check: no logger, a fresh factory, false when the database refuses.</summary>
    [Theory]
    [InlineData("bravatia", true)]
    [InlineData("wrong", false)]
    public void CheckDbConnection_AsTheConfigWorkerCallsIt(string password, bool expected)
    {
        // The factory's config is given the password under test; the settings substitute returns
        // the fixture's customer name, and no logger is passed.
        var config = LdapDbFixture.ConfigFactory();
        config.Config.DbPassword = password;
        var settings = Substitute.For<ILdapServiceRequestSettings>();
        settings.SaaSCustomerName.Returns(db.Customer);
        var builder = new SessionFactoryBuilder(config, null, settings, new PersistenceConfigFactory(config, LdapDbFixture.AppConfig(), settings));
        Assert.Equal(expected, builder.CheckDbConnection());
    }

    [Fact]
    public async Task AgentsDomainsAndSyncDefs_FilteredPagedAndDeleted()
    {
        // This builds three definitions: (a1, d1), (a1, d2) and (a2, d1). So a1 has two syncs on
        // two domains, and d1 has two syncs from two agents.
        var (a1, d1, _) = await NewSyncDef();
        var (_, d2, _) = await NewSyncDef(agentId: a1);
        var (a2, _, s3) = await NewSyncDef(domainId: d1);
        var agents = db.Get<IDalAgent>();
        var domains = db.Get<IDalDomains>();
        var syncDefs = db.Get<IDalSyncDef>();

        var agent = await agents.GetAgentAsync(a1);
        Assert.Equal((2, 2), (agent.SyncCount, agent.DomainCount));
        // New agents are added as WaitingForApproval, so a2 is listed.
        Assert.Contains(await agents.GetAgentsAsync(waitingForApprove: true), a => a.AgentId == a2);
        Assert.Equal(2, (await syncDefs.GetSyncDefList(new SyncDefFilter { Domain = new LdapDomain { DomainId = d1 } })).Count);
        // The name lookup ignores case.
        Assert.Equal(s3, (await syncDefs.GetSyncDefByName($"SYNC{a2}X{d1}")).SyncDefId);
        Assert.Equal((2, 2), ((await domains.GetLdapDomainExtendedByIdAsync(d1)) is var ext ? (ext.SyncCount, ext.AgentsCount) : default));

        // A page past the end steps back to the last page that holds items.
        var agentPage = await agents.GetPaginatedAgentsExtendedAsync(Page(9), d2);
        // Only a1 serves d2, so page 9 falls back to page 1 with that one agent.
        Assert.Equal((1, a1), (agentPage.CurrentPage, Assert.Single(agentPage.Items).AgentId));
        // Only d1 is linked to a2.
        var domainPage = await domains.GetPaginatedLdapDomainExtendedDtos(Page(1), a2);
        Assert.Equal(d1, Assert.Single(domainPage.Items).DomainId);
        // a1 has two definitions, which fit on one page, so page 3 falls back to 1.
        var syncPage = await syncDefs.GetPaginatedSyncDefList(new SyncDefFilter { Agent = new LdapAgentConfig { AgentId = a1 } }, Page(3));
        Assert.Equal((1, 2), (syncPage.CurrentPage, syncPage.TotalCount));

        // Deleting a domain takes its sync definitions with it.
        await domains.DeleteDomainByIdAsync(d2);
        // Deleting d2 takes its definition, leaving a1 with one.
        Assert.Equal(1, (await agents.GetAgentAsync(a1)).SyncCount);
    }

    [Fact]
    public async Task SyncJobs_SelectedByStatusAssignedAndSaved()
    {
        var (_, _, syncDef) = await NewSyncDef();
        var jobs = (DalSyncJob)db.Get<IDalSyncJob>();
        var id = await NewJob(syncDef, SyncJobStatus.WaitingJALDEREN);

        // ScanResultJob claims waiting jobs: each moves one status on and carries this host's IP.
        var claimed = Assert.Single(await jobs.GetJobsByStatusAndAssign(new() { SyncJobStatus.WaitingJALDEREN }), j => j.JobId == id);
        // The claim returns exactly this job among any other waiting ones. Its stored status
        // becomes the next enum value, and it records this host's address.
        var stored = await jobs.GetJobByIdAsync(id);
        Assert.Equal(((int)SyncJobStatus.WaitingJALDEREN + 1, Utils.GetLocalIpAddress()), ((int)stored.Status, stored.LdapServiceIp));
        // A second claim no longer finds it, so a waiting job is claimed once.
        Assert.DoesNotContain(await jobs.GetJobsByStatusAndAssign(new() { SyncJobStatus.WaitingJALDEREN }), j => j.JobId == id);

        // A save keeps the structure result out of the row and adds a history step.
        claimed.StructureResult = "{}";
        await jobs.SaveJobAsync(claimed);
        Assert.True(string.IsNullOrEmpty((await jobs.GetJobByIdAsync(id)).StructureResult));
        // The count of two includes the step this save adds.
        Assert.Equal(2, (await jobs.GetSyncHistoryDetailsByJobId(id)).Count);
        Assert.Single(await jobs.GetLastSyncJobHistoryForSyncs(new List<int> { syncDef }));
        // At least one, because other tests' jobs share the database.
        Assert.True((await jobs.GetJobsForSyncHistory(new SyncHistoryRequestFilter(), Page(1))).TotalCount >= 1);
    }

    [Fact]
    public async Task SyncDefsWithJobs_DeletedAsAList()
    {
        var (_, _, syncDef) = await NewSyncDef();
        var jobId = await NewJob(syncDef, SyncJobStatus.Pending);

        // Deleting the definition removes its job as well.
        await db.Get<IDalSyncDef>().DeleteMultipleSyncDefsAsync(new[] { syncDef });
        Assert.Null(await db.Get<IDalSyncJob>().GetJobByIdAsync(jobId));
        Assert.Null(await db.Get<IDalSyncDef>().GetSyncDefById(syncDef));
    }

    [Fact]
    public async Task ScanResultChunks_StoredInOrderMissingOnesFoundAndDeletedWithTheJob()
    {
        var (_, _, syncDef) = await NewSyncDef();
        var jobId = await NewJob(syncDef, SyncJobStatus.Pending);
        var scans = db.Get<IDalScanResult>();
        // A 700,000-character chunk checks that large values are stored and read whole.
        var bigChunk = new string('A', 700_000);
        // Chunks are saved out of order as 2, 1, 4.
        foreach (var n in new[] { 2, 1, 4 })
            await scans.SaveScanResultAsync(new ScanResultData { Job = new SyncJobData { JobId = jobId }, ChunkNumber = n, ScanData = n == 1 ? bigChunk : "x" });

        var chunks = await scans.GetScanResultDataAsync(jobId);
        // They come back sorted by number; of 1 to 5, numbers 3 and 5 are reported missing.
        Assert.Equal(new[] { 1, 2, 4 }, chunks.Select(c => c.ChunkNumber));
        Assert.Equal(bigChunk, chunks[0].ScanData);
        Assert.Equal(new List<int> { 3, 5 }, await scans.GetMissingChunksAsync(jobId, 5));
        Assert.Equal((true, false), (await scans.ChunkAlreadyExists(jobId, 4), await scans.ChunkAlreadyExists(jobId, 3)));

        await db.Get<IDalSyncJob>().DeleteJobByIdAsync(jobId);
        // Deleting the job removes its chunks too.
        Assert.Equal(0, await scans.GetScanResultChunksNumberAsync(jobId));
        Assert.Null(await db.Get<IDalSyncJob>().GetJobByIdAsync(jobId));
    }

    [Fact]
    public async Task Checks_RequestedThenAnswered()
    {
        var checks = db.Get<IDalLdapCheck>();
        // A random agent id between 100,000 and 199,999 limits the pending lists below to this
        // test's rows, unless another run drew the same id.
        var agentId = Random.Shared.Next(100_000, 200_000);
        var domain = await db.Get<IDalDomains>().AddNewDomainAsync(new LdapDomain { DomainName = "dom" });

        var checkId = await checks.SaveLdapCheckRequestAsync(new LdapCheck { AgentId = agentId, LdapPath = "OU=a", Domain = new LdapDomain { DomainId = domain } });
        var pending = Assert.Single(await checks.GetCheckRequestsAsync(agentId));
        // An unanswered request has no result yet.
        Assert.Null(await checks.GetLdapCheckResultAsync(new LdapCheck { CheckId = checkId }, 0));
        pending.IsValid = true;
        await checks.SaveLdapPathCheckResult(new List<LdapCheck> { pending });
        // Once answered, the request leaves the pending list and its result can be read.
        Assert.Empty(await checks.GetCheckRequestsAsync(agentId));
        Assert.True((await checks.GetLdapCheckResultAsync(new LdapCheck { CheckId = checkId }, 0)).IsValid);

        var checkDomainId = await checks.SaveDomainToCheckAsync(new CheckLdapDomain { CheckAgentId = agentId, DomainName = "dc" });
        var toCheck = Assert.Single(await checks.GetDomainsToCheckAsync(agentId));
        Assert.Null(await checks.GetCheckedDomainAsync(checkDomainId));
        toCheck.Valid = '1';
        await checks.SaveCheckedDomainsAsync(new List<CheckLdapDomain> { toCheck });
        Assert.Empty(await checks.GetDomainsToCheckAsync(agentId));
        Assert.Equal('1', (await checks.GetCheckedDomainAsync(checkDomainId)).Valid);

        // CleanupJob's expiry is in seconds: a request five minutes old is past 120.
        await checks.SaveLdapCheckRequestAsync(new LdapCheck { AgentId = agentId, LdapPath = "OU=b", CheckDate = DateTime.UtcNow.AddMinutes(-5), Domain = new LdapDomain { DomainId = domain } });
        // The request was five minutes old, 300 seconds, which exceeds 120, so it is deleted.
        await checks.DeleteExpiredLdapChecksAsync(120);
        Assert.Empty(await checks.GetCheckRequestsAsync(agentId));
    }

    [Fact]
    public async Task ActiveObjects_AddedDeletedAndDeduplicated()
    {
        var active = db.Get<IDalActiveObjects>();
        // The add returns true when rows are inserted and false when the name already exists.
        Assert.True(await active.AddNewObjectsAsync(new() { "ann", "bob" }, ActiveObjectType.User));
        Assert.False(await active.AddNewObjectsAsync(new() { "ann" }, ActiveObjectType.User));
        // The second user is renamed "ANN", which makes it differ from "ann" only in case.
        await active.AnonymizeActiveUserAsync("bob", "ANN");

        // Names that differ only in case are one object: the newest row stays.
        await active.DeleteDuplicatedActiveObjects(ActiveObjectType.User);
        // The renamed row is the newest, so "ANN" is the one kept.
        Assert.Equal("ANN", Assert.Single(await active.GetActiveObjectsFromDbAsync(ActiveObjectType.User)).ObjectName);
        Assert.True(await active.DeletedObjectsAsync(new() { "bob" }, ActiveObjectType.User));
        Assert.Empty(await active.GetActiveObjectsFromDbAsync(ActiveObjectType.User));
    }

    [Fact]
    public async Task ConfigRows_AndVersion()
    {
        var config = db.Get<IDalConfig>();
        // Stores the Active Directory attribute list under its config name.
        await config.SaveConfigSettingAsync(new ConfigSettings { ConfigName = Utils.AttributesAdConfigName, ConfigVal = "cn,mail" });

        // Both the Active Directory type and null read that row; Okta has none, so it reads as an
        // empty string.
        Assert.Equal("cn,mail", await config.GetAttributesByDomain(LdapServerType.ActiveDirectory));
        Assert.Equal("cn,mail", await config.GetAttributesByDomain(null));
        Assert.Equal("", await config.GetAttributesByDomain(LdapServerType.Okta));
        Assert.True(config.TableConfigExists(DataBaseType.MySql));
        Assert.True(db.Get<IDalVersion>().HasVersionData());
    }

    [Fact]
    public async Task Entities_BatchSavedWithDuplicatesLinkedPagedAndDeletedWithTheirSync()
    {
        // Unique ids and paths end with the sync definition id, so rows from other tests do not
        // collide.
        var (_, _, syncDef) = await NewSyncDef();
        var entities = db.Get<IDalEntity>();
        LdapEntity Entity(string dn, LdapEntityType type) =>
            new() { LdapUniqueId = dn + syncDef, Name = dn, EntityType = type, ShouldSync = true, LastSyncDate = DateTime.UtcNow };
        var group = Entity("cn=g", LdapEntityType.Group);
        var user = Entity("cn=u", LdapEntityType.User);
        await entities.SaveLdapEntitiesBatch(new List<LdapEntity> { group, user });
        // The same directory object again: the batch's duplicate key falls back to single saves.
        await entities.SaveLdapEntitiesBatch(new List<LdapEntity> { Entity("cn=u", LdapEntityType.User), Entity("cn=x", LdapEntityType.User) });
        // The repeated user still has one row after the second batch.
        Assert.Single(await entities.GetLdapEntities(e => e.LdapUniqueId == user.LdapUniqueId));

        LdapSyncEntity Link(string path, LdapEntity entity, LdapSyncEntity parent) => new()
        {
            Path = path + syncDef, Entity = entity, ParentLdapSyncEntity = parent, LdapSyncDef = new SyncDef { SyncDefId = syncDef },
            ShouldBeSync = '1', LastSyncDate = DateTime.UtcNow
        };
        var groupLink = Link("cn=g", group, null);
        // The child link points at the parent link object, saved in the same batch.
        await entities.SaveLdapSyncEntitiesBatch(new List<LdapSyncEntity> { groupLink, Link("cn=u,cn=g", user, groupLink) });

        // The changed user reports the group's unique id as its parent.
        var changed = Assert.Single(await entities.GetChangedEntities(), c => c.LdapUniqueId == user.LdapUniqueId);
        Assert.Equal(group.LdapUniqueId, Assert.Single(changed.ParentEntitiesDns).ParentEntityDn);
        Assert.Equal(2, (await entities.GetLdapSyncEntitiesBySyncDef(new SyncDef { SyncDefId = syncDef })).Count);
        // Only the group and the first user are linked to this definition, so the count is two.
        Assert.Equal(2, (await entities.GetPaginatedLdapEntities(new LdapEntitiesRequestFilter { SyncId = syncDef }, Page(1))).TotalCount);

        // Deleting by definition removes its links and their entities.
        await entities.DeleteEntitiesSyncEntitiesBySyncDef(syncDef);
        Assert.Empty(await entities.GetLdapSyncEntitiesBySyncDef(new SyncDef { SyncDefId = syncDef }));
        Assert.Null(await entities.GetEntityByLdapUniqueId(user.LdapUniqueId));
    }
}
