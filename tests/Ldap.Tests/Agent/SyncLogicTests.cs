/*
 * Runs the agent's directory scan end to end, one SyncWorker per case, against the local OpenLDAP
 * server and the machine's NIS accounts, and checks the parent relations that each group and
 * project logic produces. Every scan case starts from the one definition Def builds, which
 * switches the domain, start node and naming attribute on the nis flag. Relations flattens a scan
 * result into sorted name<parent pairs, so a whole tree compares as one string. Other cases cover
 * the active-objects filter, a one-entry sync, entity typing of an unhandled class, the connector
 * picked per domain type and the connection check.
 */
using BravaTia.Ldap.Agent.Workers;
using BravaTia.Ldap.DirectoryServices;
using BravaTia.Ldap.LdapConnector;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Nis;
using BravaTia.Microservices.Common;
using NLog;
using Xunit;

namespace Ldap.Tests.Agent;

/// <summary>
/// The agent's scan (SyncWorker, as LdapSyncJob runs it) through the connector facade, on the test
/// directory of scripts/services.d/slapd.sh and the NIS accounts of sshd.sh.
/// </summary>
public class SyncLogicTests
{
    /// <summary>
    /// A retry count of one and an interval of zero seconds keep a failing scan from waiting
    /// between tries.
    /// </summary>
    private static readonly AgentConfigApp Conf = new() { LdapDirectoryScanRetryTimes = "1", LdapDirectoryScanRetryIntervalSec = "0" };

    /// <summary>
    /// The password is stored encrypted, as a saved domain holds it, and the connection-check case
    /// decrypts it before use.
    /// </summary>
    public static LdapDomain Slapd() => new()
    {
        DomainName = "127.0.0.1", Port = 389, Type = LdapServerType.OpenLdap, UserName = "cn=admin,dc=bravatia,dc=test", Password = Encryptor.Encrypt("bravatia")
    };

    public static LdapDomain Nis() => new() { DomainName = "127.0.0.1", Type = LdapServerType.Nis, UserName = "nisagent", Password = Encryptor.Encrypt("bravatia") };

    /// <summary>
    /// Both attribute logics read departmentNumber, so the group Attribute and project Attribute
    /// cases expect the same department names. The fixed names differ, flat and flatp, so the group
    /// and project relations can be told apart when both logics run. A NIS definition has an empty
    /// start node and names users by username instead of uid.
    /// </summary>
    private static SyncDef Def(bool nis, LdapSyncType syncType, LdapProjectSyncType projectSyncType) => new()
    {
        SyncDefId = 1, Name = "scan", Domain = nis ? Nis() : Slapd(), StartNodePath = nis ? "" : "LDAP://127.0.0.1:389/dc=bravatia,dc=test",
        ObjectNameAttribute = nis ? "username" : "uid", SyncType = (int)syncType, ProjectSyncType = (int)projectSyncType, CreateGroupFromStartNode = '1',
        CreateProjectFromStartNode = '1', AttributesToSync = "mail;cn", FlatFixGroupName = "flat", FlatFixProjectName = "flatp",
        GroupAttribute = "departmentNumber", ProjectAttribute = "departmentNumber", ObjectsTypeToSync = ActiveObjectType.User
    };

    /// <summary>Each relation as "name&lt;parent" (nothing after "&lt;" for a top one), sorted; NIS accounts of this machine left out.</summary>
    private static string Relations(SyncScanResult result) => string.Join(" ", result.Entities
        .Where(e => !e.LdapUniqueId.StartsWith("users/") || e.Name.StartsWith("nis"))
        .SelectMany(e => e.SyncEntities.Select(s => $"{e.Name}<{s.ParentLdapSyncEntity?.Entity?.Name}")).Order(StringComparer.Ordinal));

    /// <summary>
    /// An empty parent marks a top entry, and a user is listed once per logic that places it, so
    /// FlatFix groups with a hierarchical project give each LDAP user a top relation, its container
    /// and flat.
    /// </summary>
    [Theory]
    [InlineData(false, LdapSyncType.Attribute, LdapProjectSyncType.NoProject, "alice< bob< carol<")]
    [InlineData(false, LdapSyncType.PureHierarchical, LdapProjectSyncType.NoProject,
        "Groups<bravatia People<bravatia Sales<People alice< alice<People bob< bob<People bravatia< carol< carol<Sales")]
    [InlineData(false, LdapSyncType.FlatFix, LdapProjectSyncType.NoProject, "alice<flat bob<flat carol<flat flat<")]
    [InlineData(false, LdapSyncType.AttributeHierarchical, LdapProjectSyncType.NoProject, "Engineering< Sales< alice<Engineering bob<Engineering carol<Sales")]
    [InlineData(false, LdapSyncType.Default, LdapProjectSyncType.FlatFix, "alice<flatp bob<flatp carol<flatp flatp<")]
    [InlineData(false, LdapSyncType.Default, LdapProjectSyncType.Attribute, "Engineering< Sales< alice<Engineering bob<Engineering carol<Sales")]
    [InlineData(false, LdapSyncType.FlatFix, LdapProjectSyncType.PureHierarchical,
        "Groups<bravatia People<bravatia Sales<People alice< alice<People alice<flat bob< bob<People bob<flat bravatia< carol< carol<Sales carol<flat flat<")]
    [InlineData(true, LdapSyncType.FlatFix, LdapProjectSyncType.NoProject, "flat< nisagent<flat nisann<flat nisben<flat")]
    [InlineData(true, LdapSyncType.PureHierarchical, LdapProjectSyncType.NoProject, "nisagent< nisann< nisben<")]
    public void Scan_builds_the_relations_of_each_sync_logic(bool nis, LdapSyncType syncType, LdapProjectSyncType projectSyncType, string expected)
    {
        // No active-objects list is passed and Def leaves ActiveObjectsOnly unset, so the scan is
        // not limited to active users.
        var result = new SyncWorker(LogManager.GetCurrentClassLogger(), Def(nis, syncType, projectSyncType), null, Conf).Synchronize();

        Assert.Equal(expected, Relations(result));
        // The values follow the AttributesToSync order, mail then cn, and are keyed by the entry's
        // full DN; the Default group logic cases skip this check.
        if (!nis && syncType != LdapSyncType.Default)
            Assert.Equal("carol@bravatia.test|Carol Clark", string.Join("|", result.EntryProperties["uid=carol,ou=Sales,ou=People,dc=bravatia,dc=test"].Values));
    }

    [Theory]
    // The users-only group and project logics each give the user's chain of containers.
    [InlineData(false, "People<bravatia People<bravatia Sales<People Sales<People alice<People alice<People bravatia< bravatia< carol<Sales carol<Sales")]
    [InlineData(true, "nisann< nisann<")]
    public void Active_objects_scan_looks_up_only_the_active_users(bool nis, string expected)
    {
        var def = Def(nis, LdapSyncType.PureHierarchical, LdapProjectSyncType.PureHierarchical);
        def.ActiveObjectsOnly = 1;
        // Names are matched through ObjectNameAttribute, which is uid for LDAP and username for
        // NIS, and a user left out of this list appears in no expected relation.
        var active = new JalderenActiveObjectsResponse { Objects = (nis ? new[] { "nisann" } : new[] { "alice", "carol" }).Select(n => new ActiveObject { ObjectName = n }).ToList() };

        Assert.Equal(expected, Relations(new SyncWorker(LogManager.GetCurrentClassLogger(), def, active, Conf).Synchronize()));
    }

    [Fact]
    public void Active_objects_scan_with_nested_contents_gives_the_users_their_containers()
    {
        // Under NestedContents each active user is placed once, under its own container, and the
        // containers are chained up to the root, which has no parent.
        var def = Def(false, LdapSyncType.NestedContents, LdapProjectSyncType.NoProject);
        def.ActiveObjectsOnly = 1;
        var active = new JalderenActiveObjectsResponse { Objects = new[] { "alice", "carol" }.Select(n => new ActiveObject { ObjectName = n }).ToList() };

        Assert.Equal("People<bravatia Sales<People alice<People bravatia< carol<Sales", Relations(new SyncWorker(LogManager.GetCurrentClassLogger(), def, active, Conf).Synchronize()));
    }

    [Fact]
    public void Entry_of_a_known_unhandled_class_is_not_taken_for_a_domain_root()
    {
        // The domain is the same server typed as eDirectory, and the entry's classes are ncpServer
        // and Top; type detection returns null instead of a domain-root type.
        var domain = Slapd();
        domain.Type = LdapServerType.EDirectory;
        var server = new LdapElement { Path = "cn=FS1,o=bravatia", Attributes = { ["ObjectClass"] = new LdapAttribute(new[] { "ncpServer", "Top" }) } };

        Assert.Null(server.GetLdapEntityType(LdapCommonSyncType.PureHierarchical, new SyncDef { Domain = domain }));
    }

    [Fact]
    public void Sync_of_one_entity_scans_only_that_entry()
    {
        var worker = new SyncWorker(LogManager.GetCurrentClassLogger(), Def(false, LdapSyncType.Attribute, LdapProjectSyncType.NoProject), null, Conf);

        // The path is wrapped in slashes, and under Attribute logic the one entry comes back as a
        // top relation only.
        Assert.Equal("bob<", Relations(worker.SyncAnEntity(7, "/uid=bob,ou=People,dc=bravatia,dc=test/")));
    }

    [Theory]
    [InlineData(LdapServerType.OpenLdap, typeof(NovellDirectorySyncSettings))]
    [InlineData(LdapServerType.EDirectory, typeof(NovellDirectorySyncSettings))]
    [InlineData(LdapServerType.Nis, typeof(NisSyncSettings))]
    [InlineData(LdapServerType.ActiveDirectory, typeof(MsDirectorySyncSettings))]
    public void Connector_is_chosen_by_the_domain_type(LdapServerType type, Type settings)
    {
        // NIS gets its own domain, which carries no port, and every other type reuses the OpenLDAP
        // domain with only its type changed.
        var domain = type == LdapServerType.Nis ? Nis() : Slapd();
        domain.Type = type;

        Assert.IsType(settings, new LdapService(LogManager.GetCurrentClassLogger(), domain, Conf).SyncSettings);
    }

    [Theory]
    [InlineData(false, "ou=People,dc=bravatia,dc=test", true)]
    [InlineData(false, "ou=Nobody,dc=bravatia,dc=test", false)]
    [InlineData(true, null, true)]
    public void Connection_check_binds_and_finds_the_start_node(bool nis, string path, bool expected)
    {
        var domain = nis ? Nis() : Slapd();
        // The check is given the plain password, decrypted from the encrypted one that the domain
        // builders store.
        domain.Password = Encryptor.Decrypt(domain.Password);

        // A null path, used for NIS, tests the bind alone; an LDAP path that names no entry makes
        // the check false.
        Assert.Equal(expected, new LdapService(LogManager.GetCurrentClassLogger(), domain, Conf).CheckConnection(path));
    }
}
