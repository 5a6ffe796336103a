/*
 * Exercises the api/jalderen endpoints for migration and entities, plus the admin entity endpoints
 * and the anonymize call. Each test makes uniquely named data, and MigratedEntities is their
 * shared setup, inserting two user entities and their relations under a sync definition through
 * the migration calls. Most answers are checked through their hasError flag with Ok, and Patch
 * combines PatchAsJsonAsync with host.Json parsing.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.Dal;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(ServiceCollection.Name)]
public class JalderenApiTests(ServiceHost host)
{
    /// <summary>
    /// True when the answer's hasError flag is false.
    /// </summary>
    private static bool Ok(JsonNode answer) => !(bool)answer["hasError"];

    /// <summary>
    /// The BravaTia server's migration into the Service: data cleaned, domain, sync definition,
    /// entities and relations saved, migration completed (the config no longer asks for it); cleaned
    /// again, with a relation under another and a path check on the domain.
    /// </summary>
    [Fact]
    public async Task Migration()
    {
        // Cleaning first makes the migration start from empty migrated data; the test cleans again
        // at its end.
        Assert.True(Ok(await Patch("api/jalderen/migration/clean")));
        // The migration config must report the same dbName as the system config.
        Assert.Equal((string)(await host.Get("api/system/config"))["dbName"], (string)(await host.Get("api/jalderen/migration/config"))["config"]["dbName"]);
        var name = "mig" + Guid.NewGuid().ToString("N")[..6];
        // Only the agent is needed; the migrated domain and sync definition are created below.
        var (agent, _, _) = await host.NewSync(name + "a");
        // Migration calls return the created id in newObjectId.
        var domain = (int)(await host.Post("api/jalderen/migration/domain", new { DomainName = "ldap://" + name, UserName = "cn=admin", Password = "admin", Type = 2, Port = 389 }))["newObjectId"];
        var syncDef = (int)(await host.Post("api/jalderen/migration/syncDef", new
        {
            Name = name, StartNodePath = "dc=example,dc=org", Enabled = "1", Domain = new { DomainId = domain }, Agent = new { AgentId = agent },
            Cycle = new { Type = 0, Intervals = Array.Empty<object>() }
        }))["newObjectId"];
        await MigratedEntities(name, syncDef);
        // Bob's name in the relations export shows the relation saved through the list call was
        // stored.
        Assert.Contains(name + "bob", await host.Client.GetStringAsync("api/admin/entities/export/relations"));
        Assert.True(Ok(await Patch("api/jalderen/migration/complete")));
        // Completing the migration clears requiredJalderenMigration in the system config.
        Assert.False((bool)(await host.Get("api/system/config"))["requiredJalderenMigration"]);

        // Saves an LDAP check on the migrated domain directly through the DAL in its own disposed
        // scope, so the final clean runs with such a check present.
        using (var scope = host.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<IDalLdapCheck>().SaveLdapCheckRequestAsync(new LdapCheck { AgentId = agent, LdapPath = "dc=example,dc=org", Domain = new LdapDomain { DomainId = domain } });
        Assert.True(Ok(await Patch("api/jalderen/migration/clean")));
    }

    /// <summary>
    /// The BravaTia server's entity calls on the entities the Service holds (list, get, by path, object
    /// id, save one and a list, update one and a list, group ids, delete by object id), then the admin's
    /// entity lists, exports, ignore / un-ignore and delete, and the anonymize call.
    /// </summary>
    [Fact]
    public async Task Entities()
    {
        var name = "ent" + Guid.NewGuid().ToString("N")[..6];
        var (_, _, syncDef) = await host.NewSync(name);
        var (alice, bob) = await MigratedEntities(name, syncDef);
        Assert.Contains(alice, (await host.Get("api/jalderen/entities")).AsArray().Select(e => (int)e["id"]));
        Assert.Equal(name + "alice", (string)(await host.Get($"api/jalderen/entities/{alice}"))["name"]);
        // Escaping twice turns the '%' signs from the first pass into '%25', so the route segment
        // still holds an escaped path after one decoding; the bravaTiaObjectId route below takes
        // the path escaped once.
        var path = Uri.EscapeDataString(Uri.EscapeDataString($"uid={name}alice,dc=example,dc=org"));
        Assert.Equal(alice, (int)(await host.Get($"api/jalderen/entities/{path}/ldapSyncEntity"))["entity"]["id"]);
        // Saving sets alice's object id to 701, which the path lookup and the anonymize call below
        // rely on.
        Assert.True(Ok(await host.Post("api/jalderen/entities/save", new { Id = alice, Name = name + "alice", EntityType = 3, BravatiaObjectType = 1, BravatiaObjectId = 701, ShouldBeSync = "1" })));
        // The list save gives bob object id 702, which the delete by object id below removes.
        Assert.True(Ok(await host.Post("api/jalderen/entities/list/save", new[] { new { Id = bob, Name = name + "bob", EntityType = 3, BravatiaObjectType = 1, BravatiaObjectId = 702, ShouldBeSync = "1" } })));
        Assert.Equal(701, (int)(await host.Get($"api/jalderen/entities/{Uri.EscapeDataString($"uid={name}alice,dc=example,dc=org")}/bravaTiaObjectId"))["newObjectId"]);
        Assert.True(Ok(await Patch("api/jalderen/entities/update", new { EntityId = alice, EntityPath = $"uid={name}alice,dc=example,dc=org", NewVal = "1" })));
        Assert.True(Ok(await Patch("api/jalderen/entities/list/update", new[] { new { EntityPath = $"uid={name}bob,dc=example,dc=org", NewVal = "1" } })));
        // Only a non-null answer is required from the groups call.
        Assert.NotNull(await host.Get($"api/jalderen/entities/{alice}/syncDef/{syncDef}/groups"));
        Assert.True(Ok(await host.Json(await host.Client.DeleteAsync("api/jalderen/entities/jalderenObjectId/702"))));
        // Deleting by object id 702 must have removed bob from the entity list.
        Assert.DoesNotContain(bob, (await host.Get("api/jalderen/entities")).AsArray().Select(e => (int)e["id"]));

        Assert.Contains(alice, (await host.Get("api/admin/entities?PageSize=500"))["items"].AsArray().Select(e => (int)e["id"]));
        // Relation rows name their entity in entityId rather than id.
        Assert.Contains(alice, (await host.Get("api/admin/entities/relations?PageSize=500"))["items"].AsArray().Select(e => (int)e["entityId"]));
        Assert.Contains(name + "alice", await host.Client.GetStringAsync("api/admin/entities/export"));
        Assert.Contains(name + "alice", await host.Client.GetStringAsync("api/admin/entities/export/relations"));
        // The ignore body maps entity id strings to flags; alice is set ignored here and
        // un-ignored on the next line.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/admin/entities/ignore", new Dictionary<string, bool> { [alice.ToString()] = true })).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/admin/entities/ignore", new Dictionary<string, bool> { [alice.ToString()] = false })).StatusCode);
        // Anonymizing by object id 701 answers true in boolVal, and alice then drops out of the
        // entity list.
        Assert.True((bool)(await host.Json(await host.Client.PatchAsJsonAsync("api/anonymize/user", new { JalderenObjectId = 701, UserName = name + "alice" })))["boolVal"]);
        Assert.DoesNotContain(alice, (await host.Get("api/jalderen/entities")).AsArray().Select(e => (int)e["id"]));
        // A delete on the collection with no ids leaves the entity list empty.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync("api/admin/entities")).StatusCode);
        Assert.Empty((await host.Get("api/jalderen/entities")).AsArray());
    }

    /// <summary>Two user entities with one relation each under the sync definition (bob's under alice's), saved through the migration calls.</summary>
    private async Task<(int, int)> MigratedEntities(string name, int syncDef)
    {
        // The answer's entitiesMap is keyed by LdapUniqueId, which gives the new ids of alice and
        // bob.
        var ids = await host.Post("api/jalderen/migration/entities", new[] { "alice", "bob" }.Select(u => new { Name = name + u, LdapUniqueId = $"uid={name}{u},dc=example,dc=org", EntityType = 3, ShouldBeSync = "1" }));
        int alice = (int)ids["entitiesMap"][$"uid={name}alice,dc=example,dc=org"], bob = (int)ids["entitiesMap"][$"uid={name}bob,dc=example,dc=org"];
        Assert.True(Ok(await host.Post("api/jalderen/migration/syncEntity", Relation(name + "alice", alice, syncDef))));
        // Bob's relation goes through the list call with alice's path as its parent, placing it
        // under alice's relation.
        Assert.True(Ok(await host.Post("api/jalderen/migration/syncEntities", new[] { Relation(name + "bob", bob, syncDef, name + "alice") })));
        return (alice, bob);
    }

    /// <summary>
    /// Builds a relation body for a user path; ParentLdapSyncEntity is null when no parent is given
    /// and otherwise names the parent only by its path.
    /// </summary>
    private static object Relation(string uid, int entity, int syncDef, string parent = null) => new
    {
        Path = $"uid={uid},dc=example,dc=org", Entity = new { Id = entity }, LdapSyncDef = new { SyncDefId = syncDef }, ShouldBeSync = "1",
        ParentLdapSyncEntity = parent == null ? null : new { Path = $"uid={parent},dc=example,dc=org" }
    };

    /// <summary>
    /// The body defaults to null for calls such as clean and complete that take none.
    /// </summary>
    private async Task<JsonNode> Patch(string path, object body = null) => await host.Json(await host.Client.PatchAsJsonAsync(path, body));
}
