/*
 * Drives the Azure AD (Microsoft Graph), Google directory and Okta connectors through LdapService,
 * checking connection checks, tree listings, entity typing, attribute mapping and user lookup
 * against the local server the shared fixture starts. The collection fixture starts that server
 * once for every test here, and its config sets batch sizes of two so the listings have to page.
 * Connect builds a fresh service for each sync definition over that shared config. Id builds the
 * GUID-shaped identifiers the Azure data uses. The later cases call the paging helpers directly
 * and map SDK model objects with no server involved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Agent.Workers;
using BravaTia.Ldap.AzureAd;
using BravaTia.Ldap.GoogleDS;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Okta;
using BravaTia.Ldap.Okta.Extensions;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using NLog;
using Xunit;

namespace Ldap.Tests.Cloud;

/// <summary>
/// The agent's sync and check calls on each cloud directory, through its connector facade
/// (LdapService picks the connector by the domain's type), against the cloud-directories stand-in,
/// whose directory file pages its users two at a time.
/// </summary>
[Collection("CloudDirectories")]
public class CloudConnectorTests(CloudDirectoriesFixture fixture)
{
    private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

    private LdapService Connect(BravaTia.Ldap.Models.SyncDefinition.SyncDef syncDef) => new(Log, syncDef.Domain, fixture.Config, syncDef);

    /// <summary>
    /// The prefix letter picks the first block, 'a' for users, 'b' for groups and anything else for
    /// administrative units as the assertions use them, and n ends both the first and the last
    /// block. For example, Id('b', 2) gives b2000002-0000-4000-8000-000000000002, and only a
    /// single-digit n keeps the block lengths of a GUID.
    /// </summary>
    private static string Id(char prefix, int n) =>
        $"{prefix switch { 'a' => "a1f0000", 'b' => "b200000", _ => "c300000" }}{n}-0000-4000-8000-00000000000{n}";

    [Fact]
    public void AzureAd_scan_check_and_user_lookup()
    {
        var syncDef = CloudDirectoriesFixture.SyncDef(LdapServerType.Azure, "id;userPrincipalName;displayName;onPremisesSamAccountName");
        var service = Connect(syncDef);

        // A null path checks the credentials alone; a group path names the group by its id, and an
        // id the directory lacks gives false.
        Assert.True(service.CheckConnection(null));
        Assert.True(service.CheckConnection("groups/" + Id('b', 2)));
        Assert.False(service.CheckConnection("groups/missing"));
        var root = service.GetTree(syncDef.StartPath);
        var children = root.ChildrenAzure.ToList();
        // The root's Dn is the tenant's display name, and its children list users first, then
        // groups, then administrative units, each prefixed by its collection.
        Assert.Equal("BravaTia Test", root.Dn);
        Assert.Equal(new[] { "alice", "bob", "carol", "dave", "erin" }.Select(u => $"users/{u}@bravatia.test")
            .Concat(new[] { "groups/" + Id('b', 1), "groups/" + Id('b', 2), "adminunits/" + Id('c', 1) }), children.Select(c => c.Dn));
        // Indexes 0, 5 and 7 pick the first user, the first group and the unit from that listing.
        Assert.Equal(new LdapEntityType?[] { LdapEntityType.User, LdapEntityType.SecurityGroup, LdapEntityType.AdministrativeUnit },
            new[] { children[0], children[5], children[7] }.Select(c => c.GetLdapEntityType(LdapCommonSyncType.None, syncDef)));
        // The first group's members include the second group, so a nested group is listed among
        // its children next to the users.
        Assert.Equal(new[] { "users/alice@bravatia.test", "users/bob@bravatia.test", "groups/" + Id('b', 2) }, children[5].ChildrenAzure.Select(c => c.Dn));
        // Only the attributes named in AttributesToSync come back, keyed as they are written
        // there.
        Assert.Equal(new Dictionary<string, string>
            {
                ["id"] = Id('a', 1), ["userPrincipalName"] = "alice@bravatia.test", ["displayName"] = "Alice Archer", ["onPremisesSamAccountName"] = "alice",
            }, children[0].GetUserProperties(syncDef, service.SyncSettings));

        // The lookup matches on onPremisesSamAccountName and drops the name no user has. The match
        // carries its group, and that group carries its own parent group, as nested Groups.
        var carol = service.FindUsers(new[] { "carol", "nobody" }, "onPremisesSamAccountName").Single();
        Assert.Equal(("carol", "users/carol@bravatia.test"), (carol.Name, carol.Path));
        Assert.Equal("admins", carol.Groups.Single().Name);
        Assert.Equal("engineering", carol.Groups.Single().Groups.Single().Name);
    }

    [Fact]
    public void Google_scan_check_and_user_lookup()
    {
        var syncDef = CloudDirectoriesFixture.SyncDef(LdapServerType.Google, "primaryemail;name.fullname;orgunitpath");
        var service = Connect(syncDef);

        Assert.True(service.CheckConnection(null));
        // A Google path names an org unit by its unit path after ou= and a group by its email
        // after group=.
        Assert.True(service.CheckConnection("ou=Sales/EU"));
        Assert.False(service.CheckConnection("group=missing@bravatia.test"));
        var children = service.GetTree(syncDef.StartPath).ChildrenGoogle.ToList();
        // Users come first, by numeric ids ending in 1 to 5, then the group, then the org units.
        Assert.Equal(Enumerable.Range(1, 5).Select(i => $"users/10000000000000000000{i}")
            .Concat(new[] { "groups/20000000000000000001", "orgunits/Sales", "orgunits/Engineering" }), children.Select(c => c.Dn));
        Assert.Equal(new LdapEntityType?[] { LdapEntityType.User, LdapEntityType.SecurityGroup, LdapEntityType.OrganizationalUnit },
            new[] { children[1], children[5], children[6] }.Select(c => c.GetLdapEntityType(LdapCommonSyncType.None, syncDef)));
        Assert.Equal(new Dictionary<string, string> { ["primaryemail"] = "anna@bravatia.test", ["name.fullname"] = "Anna Adams", ["orgunitpath"] = "/Sales" },
            children[1].GetUserProperties(syncDef, service.SyncSettings));

        // Lookup by email drops the unknown address, and the user's only group is its org unit,
        // given by that unit's nested path.
        var chris = service.FindUsers(new[] { "chris@bravatia.test", "nobody@bravatia.test" }, "email").Single();
        Assert.Equal(("chris@bravatia.test", "users/100000000000000000004"), (chris.Name, chris.Path));
        Assert.Equal("orgunits/Sales/EU", chris.Groups.Single().Path);
    }

    [Fact]
    public void Google_active_users_in_an_OU_start_node_are_kept_under_a_depth_limit()
    {
        // The tuple sets depth 1 under the Sales unit, active users only, matching by email, with
        // hierarchical group logic.
        var syncDef = CloudDirectoriesFixture.SyncDef(LdapServerType.Google, "primaryemail;orgunitpath");
        (syncDef.StartNodePath, syncDef.ActiveObjectsOnly, syncDef.ObjectSyncDepth, syncDef.ObjectNameAttribute, syncDef.SyncType) = ("ou=Sales", 1, 1, "email", (int)LdapSyncType.PureHierarchical);
        var active = new JalderenActiveObjectsResponse { Objects = new[] { "anna@bravatia.test", "dora@bravatia.test" }.Select(n => new ActiveObject { ObjectName = n }).ToList() };

        var result = new SyncWorker(Log, syncDef, active, fixture.Config).Synchronize();

        // Dora is in another OU; Anna is kept under her OU, the start node.
        Assert.Equal("anna@bravatia.test<Sales Sales<", string.Join(" ", result.Entities.SelectMany(e => e.SyncEntities.Select(s => $"{e.Name}<{s.ParentLdapSyncEntity?.Entity?.Name}"))));
    }

    [Fact]
    public void Okta_scan_check_and_user_lookup()
    {
        var syncDef = CloudDirectoriesFixture.SyncDef(LdapServerType.Okta, "login;firstName;lastName");
        var service = Connect(syncDef);

        Assert.True(service.CheckConnection(null));
        // Okta group paths name the group by its name, not its id.
        Assert.True(service.CheckConnection("groups/Developers"));
        // Users come first, then the groups in listing order, Everyone before Developers.
        var children = service.GetTree(syncDef.StartPath).ChildrenOkta.ToList();
        Assert.Equal(new[] { "frank", "gina", "hugo", "ida" }.Select(u => $"users/{u}@bravatia.test").Concat(new[] { "groups/Everyone", "groups/Developers" }),
            children.Select(c => c.Dn));
        Assert.Equal(new[] { "users/frank@bravatia.test", "users/gina@bravatia.test" }, children[5].ChildrenOkta.Select(c => c.Dn));
        Assert.Equal(new LdapEntityType?[] { LdapEntityType.User, LdapEntityType.SecurityGroup },
            new[] { children[0], children[5] }.Select(c => c.GetLdapEntityType(LdapCommonSyncType.None, syncDef)));
        Assert.Equal(new Dictionary<string, string> { ["login"] = "frank@bravatia.test", ["firstName"] = "Frank", ["lastName"] = "Fischer" },
            children[0].GetUserProperties(syncDef, service.SyncSettings));

        // A name that holds a double quote is dropped without an error, leaving only the valid
        // email to match.
        var gina = service.FindUsers(new[] { "gina@bravatia.test", "bad\"name" }, "email").Single();
        Assert.Equal(("gina@bravatia.test", "users/gina@bravatia.test"), (gina.Name, gina.Path));
        Assert.Equal(new[] { "groups/Everyone", "groups/Developers" }, gina.Groups.Select(g => g.Path));
    }

    [Fact]
    public void Okta_group_with_a_double_quote_in_its_name_is_found_by_name()
    {
        // Added to the stand-in's data for this case only, so that the other cases' listings stay as they are.
        var groups = fixture.Data.Okta["groups"]!.AsArray();
        var group = new JsonObject { ["id"] = "00g3standin", ["type"] = "OKTA_GROUP", ["profile"] = new JsonObject { ["name"] = "Team \"Blue\"" }, ["users"] = new JsonArray("00u3stand3in") };
        // The group joins the live data the server's routes read, so it shows up without a
        // restart. The finally block removes it even when an assertion throws, because every test
        // in the collection shares the fixture.
        groups.Add(group);
        try
        {
            var service = Connect(CloudDirectoriesFixture.SyncDef(LdapServerType.Okta, "login"));

            // The quotes survive the lookup and stay in the returned Dn.
            Assert.Equal("groups/Team \"Blue\"", service.GetTree("groups/Team \"Blue\"").Dn);
        }
        finally
        {
            groups.Remove(group);
        }
    }

    [Fact]
    public void Paging_follows_next_links_and_page_tokens_to_the_last_page()
    {
        // Graph: @odata.nextLink pages of one user each.
        var app = ConfidentialClientApplicationBuilder.Create("5f6c2a10-7d1e-4b8e-9a51-1f2e3d4c5b6a").WithTenantId("bravatia-test").WithClientSecret("stand-in-secret").Build();
        var client = new GraphServiceClient(new Microsoft.Graph.Auth.ClientCredentialProvider(app, "https://graph.microsoft.com/.default"));
        // With one user per page, a count of five shows the listing reached the last page.
        Assert.Equal(5, client.LoadAllUsers(1, new[] { "id", "userPrincipalName" }).Count());

        // Google: member pages of two by page token; the customer entry is left out.
        var google = new GoogleLdapService(fixture.Config, CloudDirectoriesFixture.SyncDef(LdapServerType.Google, "").Domain, null).GetService();
        // Three members arriving from pages of two means a second page token was followed, and the
        // order is user, user, group.
        Assert.Equal(new[] { "USER", "USER", "GROUP" }, GoogleLdapWorker.LoadAllGroupMembers(google, "20000000000000000001", 500).Select(m => m.Type));
    }

    [Fact]
    public void Okta_listing_follows_next_links_to_the_last_page()
    {
        // Pages of one entry each: the users, the groups and a group's members.
        var syncDef = CloudDirectoriesFixture.SyncDef(LdapServerType.Okta, "login");
        var children = new OktaLdapService(fixture.Config, syncDef.Domain, syncDef, 1).GetTree(null).ChildrenOkta.ToList();

        Assert.Equal(new[] { "frank", "gina", "hugo", "ida" }.Select(u => $"users/{u}@bravatia.test").Concat(new[] { "groups/Everyone", "groups/Developers" }),
            children.Select(c => c.Dn));
        // children[4] is Everyone, and all four of its members are read across single-entry pages.
        Assert.Equal(4, children[4].ChildrenOkta.Count());
    }

    [Fact]
    public void Attribute_mapping_reads_the_models_properties()
    {
        // Azure: string and int properties plus the mapping's names, any case; other types left out.
        var azure = AzureObjectExt.GetAttributes(new User { DisplayName = "Dora", AccountEnabled = true }, new[] { "extensionAttribute1" });
        // The keys are read as DisplayName, odatatype and extensionattribute1, so lookup ignores
        // case, and the extension name not set on the model comes back as an empty string.
        Assert.Equal(("Dora", "microsoft.graph.user", ""), (azure["DisplayName"].GetStringValue(), azure["odatatype"].GetStringValue(), azure["extensionattribute1"].GetStringValue()));
        Assert.False(azure.ContainsKey("accountEnabled"));

        // Google: every property, lower-cased, and dotted paths into nested values.
        var google = GoogleObjectExt.GetAttributes(new Google.Apis.Admin.Directory.directory_v1.Data.User { Name = new() { FullName = "Anna Adams" }, Suspended = false }, new[] { "name.fullName" });
        // The bool property is mapped as its string form, False.
        Assert.Equal(("Anna Adams", "False"), (google["name.fullname"].GetStringValue(), google["suspended"].GetStringValue()));

        // Okta: a user gives only the asked profile fields that have a value; a group all of its profile.
        var okta = UserExtensions.GetAttributes(new Okta.Sdk.Model.User { Profile = new() { Login = "ida@bravatia.test", FirstName = "Ida" } }, new[] { "LOGIN", "email" });
        // Asked names match without regard to case, and email is asked but unset, so LOGIN is the
        // only field returned.
        Assert.Equal("ida@bravatia.test", okta.Single().Value.GetStringValue());
        // The group gives its name and description even though only x was asked.
        Assert.Equal(new[] { "name", "description" }, GroupExtensions.GetAttributes(new Okta.Sdk.Model.Group { Profile = new() { Name = "Developers" } }, new[] { "x" }).Keys);
    }
}
