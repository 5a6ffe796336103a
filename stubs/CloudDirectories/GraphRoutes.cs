// Stand-in for Microsoft Graph v1.0 (organization, users, groups, memberOf, members,
// directory/administrativeUnits, with $select, $filter "a eq 'v' or ...", $top and @odata.nextLink
// paging) and its client-credentials token endpoint /{tenant}/oauth2/v2.0/token. Users, groups and
// units come from the file's "graph" section; a group's or unit's "members" lists member ids.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static CloudDirectories.DirectoryData;

namespace CloudDirectories;

public static class GraphRoutes
{
    public static void Map(WebApplication app, DirectoryData data)
    {
        var graph = data.Graph;

        app.MapPost("/{tenant}/oauth2/v2.0/token", async (string tenant, HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "client_credentials" || tenant != Str(graph, "tenantId")
                || form["client_id"] != Str(graph, "clientId") || form["client_secret"] != Str(graph, "clientSecret"))
            {
                return Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Unknown tenant, client or secret." }, 401);
            }
            return Json(new JsonObject
            {
                ["token_type"] = "Bearer", ["expires_in"] = 3599, ["ext_expires_in"] = 3599, ["access_token"] = data.IssueToken("graph"),
            });
        });

        var api = app.MapGroup("/v1.0").AddEndpointFilter(async (context, next) =>
            data.IsAuthorized(context.HttpContext.Request, "graph") ? await next(context)
                : Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "InvalidAuthenticationToken", ["message"] = "Access token is empty or invalid." } }, 401));

        api.MapGet("/organization", (HttpRequest r) => List(graph, r, Items(graph, "organization"), false));
        api.MapGet("/users", (HttpRequest r) => List(graph, r, Items(graph, "users"), false));
        api.MapGet("/groups", (HttpRequest r) => List(graph, r, Items(graph, "groups"), false));
        api.MapGet("/directory/administrativeUnits", (HttpRequest r) => List(graph, r, Items(graph, "administrativeUnits"), false));
        // Single-item reads ignore $select and return every stored field, whereas Graph applies
        // $select to a single-item GET as well.
        api.MapGet("/groups/{id}", (string id) => One(Find(graph, "groups", id)));
        api.MapGet("/directory/administrativeUnits/{id}", (string id) => One(Find(graph, "administrativeUnits", id)));
        api.MapGet("/users/{id}/memberOf", (string id, HttpRequest r) =>
            Find(graph, "users", id) is { } user ? List(graph, r, MemberOf(graph, Str(user, "id")!), true) : NotFound());
        api.MapGet("/groups/{id}/memberOf", (string id, HttpRequest r) =>
            Find(graph, "groups", id) is { } group ? List(graph, r, MemberOf(graph, Str(group, "id")!), true) : NotFound());
        api.MapGet("/groups/{id}/members", (string id, HttpRequest r) =>
            Find(graph, "groups", id) is { } group ? List(graph, r, Members(graph, group), true) : NotFound());
        api.MapGet("/directory/administrativeUnits/{id}/members", (string id, HttpRequest r) =>
            Find(graph, "administrativeUnits", id) is { } unit ? List(graph, r, Members(graph, unit), true) : NotFound());
    }

    private static readonly (string Section, string Type)[] Sections =
    {
        ("users", "#microsoft.graph.user"), ("groups", "#microsoft.graph.group"),
        ("administrativeUnits", "#microsoft.graph.administrativeUnit"), ("organization", "#microsoft.graph.organization"),
    };

    /// <summary>
    /// Users are found by id or userPrincipalName, anything else by id.
    /// </summary>
    private static JsonObject? Find(JsonObject graph, string section, string id) =>
        Items(graph, section).FirstOrDefault(i => Str(i, "id") == id
            || (section == "users" && string.Equals(Str(i, "userPrincipalName"), id, StringComparison.OrdinalIgnoreCase)));

    private static JsonObject Typed(JsonObject graph, JsonObject item)
    {
        var type = Sections.First(s => Items(graph, s.Section).Contains(item)).Type;
        var copy = Output(item, "members");
        copy.Insert(0, "@odata.type", type);
        return copy;
    }

    private static IEnumerable<JsonObject> Members(JsonObject graph, JsonObject container) =>
        (container["members"]?.AsArray() ?? new JsonArray()).Select(m => m!.ToString())
            .Select(id => Sections.Take(3).SelectMany(s => Items(graph, s.Section)).FirstOrDefault(i => Str(i, "id") == id))
            .Where(i => i != null).Select(i => Typed(graph, i!));

    /// <summary>
    /// The groups and administrative units whose members hold the id (direct membership).
    /// </summary>
    private static IEnumerable<JsonObject> MemberOf(JsonObject graph, string id) =>
        Items(graph, "groups").Concat(Items(graph, "administrativeUnits"))
            .Where(c => c["members"]?.AsArray().Any(m => m!.ToString() == id) == true)
            .Select(c => Typed(graph, c));

    private static IResult One(JsonObject? item) => item == null ? NotFound() : Json(Output(item, "members"));

    private static IResult NotFound() =>
        Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "Request_ResourceNotFound", ["message"] = "Resource does not exist." } }, 404);

    private static readonly Regex FilterClause = new(@"^\s*(\w+)\s+eq\s+'((?:[^']|'')*)'\s*$");

    private static IResult List(JsonObject graph, HttpRequest request, IEnumerable<JsonObject> items, bool typed)
    {
        var query = request.Query;
        if (query.TryGetValue("$filter", out var filter) && filter.ToString().Length > 0)
        {
            var clauses = new List<(string Name, string Value)>();
            foreach (var clause in Regex.Split(filter.ToString(), @"\s+or\s+"))
            {
                var match = FilterClause.Match(clause);
                if (!match.Success)
                {
                    return Json(new JsonObject { ["error"] = new JsonObject { ["code"] = "BadRequest", ["message"] = "Unsupported query: " + clause } }, 400);
                }
                clauses.Add((match.Groups[1].Value, match.Groups[2].Value.Replace("''", "'")));
            }
            items = items.Where(i => clauses.Any(c => string.Equals(PathValue(i, c.Name), c.Value, StringComparison.OrdinalIgnoreCase)));
        }
        var all = items.ToList();
        int? top = int.TryParse(query["$top"], out var t) ? t : null;
        int? skip = int.TryParse(query["$skiptoken"], out var s) ? s : null;
        var (page, next) = Page(all, graph, top, 100, skip);
        var select = query["$select"].ToString().Split(',', StringSplitOptions.TrimEntries).Where(x => x.Length > 0 && x != "*").ToList();
        if (typed && select.Count > 0)
        {
            select.Add("@odata.type");
        }
        // The context is the bare $metadata address, while Graph appends the entity set after "#",
        // for example "$metadata#users".
        var result = new JsonObject
        {
            ["@odata.context"] = $"{request.Scheme}://{request.Host}/v1.0/$metadata",
            ["value"] = new JsonArray(page.Select(i => (JsonNode)Output(i, "members", select)).ToArray()),
        };
        // $count is honoured without the "ConsistencyLevel: eventual" header that Graph requires
        // before it counts directory objects.
        if (query["$count"] == "true")
        {
            result["@odata.count"] = all.Count;
        }
        if (next != null)
        {
            var nextQuery = query.Where(q => q.Key != "$skiptoken").Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value.ToString()))
                .Append("$skiptoken=" + next);
            result["@odata.nextLink"] = $"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}?{string.Join("&", nextQuery)}";
        }
        return Json(result);
    }
}
