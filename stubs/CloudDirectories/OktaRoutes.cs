// Stand-in for the Okta management API: /api/v1/users (limit / after paging with a Link header,
// search 'profile.x eq "v" or ...'), /api/v1/users/{id}/groups, /api/v1/groups (limit / after /
// search), /api/v1/groups/{id}/users, and the client-credentials token endpoint /oauth2/v1/token
// with a client assertion (its issuer and subject must be the file's clientId). A group's "users"
// lists member ids.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static CloudDirectories.DirectoryData;

namespace CloudDirectories;

public static class OktaRoutes
{
    public static void Map(WebApplication app, DirectoryData data)
    {
        var okta = data.Okta;

        app.MapPost("/oauth2/v1/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var claims = JwtPayload(form["client_assertion"]);
            // The assertion's signature, audience, expiry and client_assertion_type go unchecked
            // here; Okta verifies the signed assertion against the client's registered key before
            // issuing a token.
            if (form["grant_type"] != "client_credentials" || claims == null
                || Str(claims, "iss") != Str(okta, "clientId") || Str(claims, "sub") != Str(okta, "clientId"))
            {
                return Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "The client assertion is not valid." }, 401);
            }
            return Json(new JsonObject
            {
                ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = data.IssueToken("okta"), ["scope"] = form["scope"].ToString(),
            });
        });

        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            data.IsAuthorized(context.HttpContext.Request, "okta") ? await next(context)
                : Json(new JsonObject { ["errorCode"] = "E0000011", ["errorSummary"] = "Invalid token provided" }, 401));

        api.MapGet("/users", (HttpRequest r) => List(okta, r, Items(okta, "users"), 200));
        api.MapGet("/groups", (HttpRequest r) => List(okta, r, Items(okta, "groups"), 10000));
        api.MapGet("/users/{id}/groups", (string id, HttpRequest r) =>
            List(okta, r, Items(okta, "groups").Where(g => g["users"]?.AsArray().Any(u => u!.ToString() == id) == true), 10000));
        api.MapGet("/groups/{id}/users", (string id, HttpRequest r) =>
            Items(okta, "groups").FirstOrDefault(g => Str(g, "id") == id) is { } group
                ? List(okta, r, (group["users"]?.AsArray() ?? new JsonArray()).Select(u => Items(okta, "users").FirstOrDefault(x => Str(x, "id") == u!.ToString())).Where(u => u != null)!, 1000)
                : Json(new JsonObject { ["errorCode"] = "E0000007", ["errorSummary"] = "Not found: Resource not found: " + id }, 404));
    }

    /// <summary>
    /// Only "field eq value" clauses joined by "or" are accepted; Okta's search also takes other
    /// operators such as sw, gt and lt and the "and" conjunction, which this stub answers with 400
    /// E0000031.
    /// </summary>
    private static readonly Regex SearchClause = new(@"^\s*([\w.]+)\s+eq\s+""((?:[^""\\]|\\.)*)""\s*$");

    private static IResult List(JsonObject okta, HttpRequest request, IEnumerable<JsonObject> items, int defaultLimit)
    {
        var query = request.Query;
        if (query["search"].ToString() is { Length: > 0 } search)
        {
            var clauses = new List<(string Field, string Value)>();
            foreach (var clause in Regex.Split(search, @"\s+or\s+"))
            {
                var match = SearchClause.Match(clause);
                if (!match.Success)
                {
                    return Json(new JsonObject { ["errorCode"] = "E0000031", ["errorSummary"] = "Invalid search criteria." }, 400);
                }
                clauses.Add((match.Groups[1].Value, Regex.Replace(match.Groups[2].Value, @"\\(.)", "$1")));
            }
            items = items.Where(i => clauses.Any(c => string.Equals(PathValue(i, c.Field), c.Value, StringComparison.OrdinalIgnoreCase)));
        }
        int? limit = int.TryParse(query["limit"], out var l) ? l : null;
        // The after value is read as a numeric offset into the filtered list, whereas Okta's after
        // is an opaque cursor; a non-numeric cursor fails to parse here and the first page comes
        // back.
        int? after = int.TryParse(query["after"], out var a) ? a : null;
        var (page, next) = Page(items, okta, limit, defaultLimit, after);
        if (next != null)
        {
            var nextQuery = query.Where(q => q.Key != "after").Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(q.Value.ToString()))
                .Append("after=" + next);
            request.HttpContext.Response.Headers.Append("Link", $"<{request.Scheme}://{request.Host}{request.Path}?{string.Join("&", nextQuery)}>; rel=\"next\"");
        }
        return Json(new JsonArray(page.Select(i => (JsonNode)Output(i, "users")).ToArray()));
    }
}
