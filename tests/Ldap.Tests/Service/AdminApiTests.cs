/*
 * Exercises the admin REST endpoints through the shared ServiceHost's HttpClient. Each test
 * creates its own uniquely named agent, domain and sync definition with host.NewSync, so tests
 * sharing the running service find their own rows. Answers are read as JsonNode and reduced to ids
 * with Ids. Paged lists ask for PageSize=500 and look for the new item in that first page.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BravaTia.Ldap.Models.Enum;
using Xunit;

namespace Ldap.Tests.Service;

/// <summary>
/// xUnit shares one ServiceHost across all classes in this collection and does not run their tests
/// in parallel with each other.
/// </summary>
[Collection(ServiceCollection.Name)]
public class AdminApiTests(ServiceHost host)
{
    /// <summary>
    /// Casts the value under key in each array element to int, giving a sequence for Contains
    /// checks.
    /// </summary>
    private static IEnumerable<int> Ids(JsonNode list, string key) => list.AsArray().Select(i => (int)i[key]);

    /// <summary>Agents: paged list, all, CSV export, get, update, delete (its syncs move to another agent); the dropdown values.</summary>
    [Fact]
    public async Task Agents()
    {
        var name = "adm" + Guid.NewGuid().ToString("N")[..6];
        // NewSync returns the ids of a new agent, domain and sync definition tied together under
        // the given name.
        var (agent, domain, syncDef) = await host.NewSync(name);
        Assert.Contains(agent, Ids((await host.Get("api/admin/agents?PageSize=500"))["items"], "agentId"));
        Assert.Contains(agent, Ids(await host.Get("api/admin/agents/all"), "agentId"));
        Assert.Contains(name, await host.Client.GetStringAsync("api/admin/agents/export"));
        // The update must carry the agent's id and name as well as the changed description.
        var update = new { AgentId = agent, AgentName = name, AgentDescription = "updated", RequestIntervalSec = 60, LogLevel = "Info", Status = 2 };
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync($"api/admin/agents/{agent}", update)).StatusCode);
        Assert.Equal("updated", (string)(await host.Get($"api/admin/agents/{agent}"))["agentDescription"]);
        Assert.Contains(agent, Ids(await host.Get("api/admin/dropdown-values/agent"), "agentId"));
        Assert.Contains(domain, Ids(await host.Get("api/admin/dropdown-values/domain"), "domainId"));
        Assert.Contains(syncDef, Ids(await host.Get("api/admin/dropdown-values/sync-def"), "syncDefId"));

        // A second agent is needed as the target for the syncs of the agent being deleted.
        var other = await host.NewSync(name + "b");
        // newAgentId names the agent that takes over the deleted agent's sync definitions.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync($"api/admin/agents/{agent}?newAgentId={other.Agent}")).StatusCode);
        // The agent can still be read after deletion, with its status set to Deleting.
        Assert.Equal((int)AgentStatus.Deleting, (int)(await host.Get($"api/admin/agents/{agent}"))["status"]);
        // The sync definition has moved to the agent named in newAgentId.
        Assert.Equal(other.Agent, (int)(await host.Get($"api/admin/syncDef/{syncDef}"))["agent"]["agentId"]);
    }

    /// <summary>Domains: paged list, all, export, get, create (a duplicate name refused), update, delete one and many.</summary>
    [Fact]
    public async Task Domains()
    {
        var name = "ldap://dom" + Guid.NewGuid().ToString("N")[..6];
        var create = new { DomainName = name, UserName = "cn=admin,dc=example,dc=org", Password = "admin", Type = 2, Port = 389 };
        var created = await host.Client.PostAsJsonAsync("api/admin/domains", create);
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        // The Created response body is the new domain id as plain text.
        var id = int.Parse(await created.Content.ReadAsStringAsync());
        // Posting the identical body again must be refused with Conflict because the name is
        // taken.
        Assert.Equal(HttpStatusCode.Conflict, (await host.Client.PostAsJsonAsync("api/admin/domains", create)).StatusCode);
        Assert.Contains(id, Ids((await host.Get("api/admin/domains?PageSize=500"))["items"], "domainId"));
        Assert.Contains(id, Ids(await host.Get("api/admin/domains/all"), "domainId"));
        Assert.Contains(name, await host.Client.GetStringAsync("api/admin/domains/export"));
        // The update changes the user and port, so the stored values can be told apart from the
        // created ones.
        var update = new { DomainId = id, DomainName = name, UserName = "cn=reader,dc=example,dc=org", Type = 2, Port = 636, Ssl = true };
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/admin/domains", update)).StatusCode);
        var stored = await host.Get($"api/admin/domains/{id}");
        Assert.Equal(("cn=reader,dc=example,dc=org", 636), ((string)stored["userName"], (int)stored["port"]));

        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync($"api/admin/domains/{id}")).StatusCode);
        var two = new List<int>();
        foreach (var n in new[] { name + "1", name + "2" })
            two.Add(int.Parse(await (await host.Client.PostAsJsonAsync("api/admin/domains", create with { DomainName = n })).Content.ReadAsStringAsync()));
        // Repeating domainIds in the query string sends both ids to the multi-delete in one call.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync($"api/admin/domains?domainIds={two[0]}&domainIds={two[1]}")).StatusCode);
        Assert.DoesNotContain(two[1], Ids(await host.Get("api/admin/domains/all"), "domainId"));
    }

    /// <summary>
    /// Sync definitions: paged list, all, export, get, name check, update, assign to another agent,
    /// reset, stop (a running job, into the history), delete one and many.
    /// </summary>
    [Fact]
    public async Task SyncDefinitions()
    {
        var name = "sd" + Guid.NewGuid().ToString("N")[..6];
        var (agent, domain, id) = await host.NewSync(name);
        Assert.Contains(id, Ids((await host.Get("api/admin/syncDef?PageSize=500"))["items"], "syncDefId"));
        Assert.Contains(id, Ids(await host.Get("api/admin/syncDef/all"), "syncDefId"));
        Assert.Contains(name, await host.Client.GetStringAsync("api/admin/syncDef/export"));
        // The name check answers a bare JSON boolean, expected true for the name just created.
        Assert.True((bool)await host.Get($"api/admin/syncDef/check/{name}"));
        var update = new { SyncDefId = id, DomainId = domain, AgentId = agent, Name = name, StartNodePath = "ou=people,dc=example,dc=org", ObjectNameAttribute = "cn" };
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/admin/syncDef", update)).StatusCode);
        Assert.Equal("ou=people,dc=example,dc=org", (string)(await host.Get($"api/admin/syncDef/{id}"))["startNodePath"]);
        var other = await host.NewSync(name + "b");
        // The move to another agent takes both ids in the route and sends no body.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsync($"api/admin/syncDef/{id}/agent/{other.Agent}", null)).StatusCode);
        Assert.Equal(other.Agent, (int)(await host.Get($"api/admin/syncDef/{id}"))["agent"]["agentId"]);
        var reset = await host.Client.PatchAsync($"api/admin/syncDef/reset/{id}", null);
        // On failure the response body becomes the assertion message.
        Assert.True(reset.StatusCode == HttpStatusCode.NoContent, await reset.Content.ReadAsStringAsync());

        // Starts a job for this sync definition on the agent it now belongs to; the job id is used
        // to read its history.
        var job = await AgentApiTests.NewJob(host, other.Agent, id);
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsync($"api/admin/syncDef/stop/{id}", null)).StatusCode);
        // After the stop, the job's history must hold a record with status 14.
        Assert.Contains(14, (await host.Get($"api/admin/synchistory/{job}")).AsArray().Select(s => (int)s["status"]));

        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync($"api/admin/syncDef/{id}")).StatusCode);
        // syncIds in the query string selects the definitions for the multi-delete.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.DeleteAsync($"api/admin/syncDef?syncIds={other.SyncDef}")).StatusCode);
        Assert.DoesNotContain(other.SyncDef, Ids(await host.Get("api/admin/syncDef/all"), "syncDefId"));
    }
}
