// Stand-in for the Google Admin Directory API: users (list with domain / query / pageToken, get),
// groups (list with domain / userKey, get), group members, org units (list of the children of
// orgUnitPath, get by path or id), domains, the batch endpoint (multipart/mixed of inner GETs) and
// the service-account token endpoint /token (JWT-bearer grant; the assertion's issuer must be the
// file's clientEmail and its subject a user of the directory). A group's "members" lists member ids.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static CloudDirectories.DirectoryData;

namespace CloudDirectories;

public static class GoogleRoutes
{
    private const string Base = "/admin/directory/v1/";

    public static void Map(WebApplication app, DirectoryData data)
    {
        var google = data.Google;

        app.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var claims = JwtPayload(form["assertion"]);
            if (form["grant_type"] != "urn:ietf:params:oauth:grant-type:jwt-bearer" || claims == null
                || Str(claims, "iss") != Str(google, "clientEmail") || FindUser(google, Str(claims, "sub")) == null)
            {
                return Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Unknown service account or subject." }, 400);
            }
            return Json(new JsonObject { ["access_token"] = data.IssueToken("google"), ["expires_in"] = 3599, ["token_type"] = "Bearer" });
        });

        app.MapGet(Base + "{**path}", (string path, HttpRequest request) =>
        {
            if (!data.IsAuthorized(request, "google"))
            {
                return Json(Error(401, "Login Required."), 401);
            }
            var (status, body) = Answer(google, path, request.Query.ToDictionary(q => q.Key, q => q.Value.ToString()));
            return Json(body, status);
        });

        app.MapPost("/batch/admin/directory_v1", async (HttpRequest request) =>
        {
            if (!data.IsAuthorized(request, "google"))
            {
                return Json(Error(401, "Login Required."), 401);
            }
            var boundary = request.ContentType!.Split("boundary=")[1].Trim('"');
            var body = await new StreamReader(request.Body).ReadToEndAsync();
            var answer = new StringBuilder();
            var index = 0;
            foreach (var part in body.Split("--" + boundary).Skip(1).Where(p => !p.StartsWith("--")))
            {
                // After the boundary line: the part's own headers, a blank line, the inner request line.
                var requestLine = part.Split('\n').Select(l => l.Trim()).Skip(1).SkipWhile(l => l.Length > 0).First(l => l.Length > 0);
                // Only the path and query of the inner request line are used; its method is not
                // read, so every part is answered as a GET.
                var target = new Uri(new Uri("http://inner"), requestLine.Split(' ')[1]);
                var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(target.Query).ToDictionary(q => q.Key, q => q.Value.ToString());
                var (status, json) = target.AbsolutePath.StartsWith(Base)
                    ? Answer(google, Uri.UnescapeDataString(target.AbsolutePath.Substring(Base.Length)), query)
                    : (404, Error(404, "Not Found"));
                // Parts are answered in order, with Content-IDs numbered from 1. The Directory API
                // instead echoes each request part's own Content-ID after "response-", so a client
                // that matches answers by Content-ID sees different ids here.
                answer.Append($"--batch_answer\r\nContent-Type: application/http\r\nContent-ID: <response-{++index}>\r\n\r\n")
                    .Append($"HTTP/1.1 {status} {(status == 200 ? "OK" : "Error")}\r\nContent-Type: application/json; charset=UTF-8\r\n\r\n")
                    .Append(json.ToJsonString()).Append("\r\n");
            }
            answer.Append("--batch_answer--\r\n");
            return Results.Text(answer.ToString(), "multipart/mixed; boundary=batch_answer");
        });
    }

    private static JsonObject Error(int code, string message) =>
        new() { ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["errors"] = new JsonArray(new JsonObject { ["message"] = message, ["reason"] = code == 404 ? "notFound" : "invalid" }) } };

    private static JsonObject? FindUser(JsonObject google, string? key) =>
        Items(google, "users").FirstOrDefault(u => Str(u, "id") == key || string.Equals(Str(u, "primaryEmail"), key, StringComparison.OrdinalIgnoreCase));

    private static JsonObject? FindGroup(JsonObject google, string? key) =>
        Items(google, "groups").FirstOrDefault(g => Str(g, "id") == key || string.Equals(Str(g, "email"), key, StringComparison.OrdinalIgnoreCase));

    private static JsonObject? FindOrgUnit(JsonObject google, string key) =>
        Items(google, "orgunits").FirstOrDefault(o => Str(o, "orgUnitId") == key || Str(o, "orgUnitPath") == "/" + key.TrimStart('/'));

    private static JsonObject WithKind(JsonObject item, string kind, string membersKey = "members")
    {
        var copy = Output(item, membersKey);
        copy["kind"] = kind;
        return copy;
    }

    /// <summary>
    /// One Directory API GET: the status and JSON body for a path below admin/directory/v1/.
    /// </summary>
    public static (int, JsonObject) Answer(JsonObject google, string path, IDictionary<string, string> query)
    {
        var segments = path.Split('/');
        string? Q(string name) => query.TryGetValue(name, out var v) && v.Length > 0 ? v : null;
        var notFound = (404, Error(404, "Resource Not Found: " + path));

        switch (segments)
        {
            case ["users"]:
                // The domain and customer parameters are ignored, so every user in the file is
                // listed. The Directory API filters by them and rejects a users list that names
                // neither.
                return List(google, "users", "admin#directory#users", FilterUsers(google, Q("query")), "admin#directory#user", query);
            case ["users", var userKey]:
                return FindUser(google, userKey) is { } user ? (200, WithKind(user, "admin#directory#user")) : notFound;
            case ["groups"]:
                var groups = Items(google, "groups");
                if (Q("userKey") is { } memberKey)
                {
                    var memberId = Str(FindUser(google, memberKey) ?? FindGroup(google, memberKey) ?? new JsonObject(), "id");
                    groups = groups.Where(g => g["members"]?.AsArray().Any(m => m!.ToString() == memberId) == true);
                }
                return List(google, "groups", "admin#directory#groups", groups, "admin#directory#group", query);
            case ["groups", var groupKey]:
                return FindGroup(google, groupKey) is { } group ? (200, WithKind(group, "admin#directory#group")) : notFound;
            case ["groups", var groupKey, "members"]:
                if (FindGroup(google, groupKey) is not { } owner)
                {
                    return notFound;
                }
                var members = (owner["members"]?.AsArray() ?? new JsonArray()).Select(m => m!.ToString()).Select(id =>
                    FindUser(google, id) is { } u ? Member(id, Str(u, "primaryEmail"), "USER")
                    : FindGroup(google, id) is { } g ? Member(id, Str(g, "email"), "GROUP")
                    : Member(id, null, "CUSTOMER"));
                return List(google, "members", "admin#directory#members", members, "admin#directory#member", query);
            case ["customer", _, "orgunits"]:
                var parent = Q("orgUnitPath") ?? "/";
                var parentPath = parent == "/" ? "/" : Str(FindOrgUnit(google, parent) ?? new JsonObject(), "orgUnitPath");
                var children = Items(google, "orgunits").Where(o => Str(o, "parentOrgUnitPath") == parentPath)
                    .Select(o => (JsonNode)WithKind(o, "admin#directory#orgUnit")).ToArray();
                return (200, new JsonObject { ["kind"] = "admin#directory#orgUnits", ["organizationUnits"] = new JsonArray(children) });
            case ["customer", _, "orgunits", ..]:
                return FindOrgUnit(google, string.Join('/', segments.Skip(3))) is { } orgUnit ? (200, WithKind(orgUnit, "admin#directory#orgUnit")) : notFound;
            case ["customer", _, "domains", var domainName]:
                var domain = Items(google, "domains").FirstOrDefault(d => string.Equals(Str(d, "domainName"), domainName, StringComparison.OrdinalIgnoreCase));
                return domain != null ? (200, WithKind(domain, "admin#directory#domain")) : notFound;
            default:
                return notFound;
        }
    }

    private static JsonObject Member(string id, string? email, string type) =>
        new() { ["kind"] = "admin#directory#member", ["id"] = id, ["email"] = email, ["role"] = "MEMBER", ["type"] = type, ["status"] = "ACTIVE" };

    /// <summary>
    /// Clauses "field=value" / "field:value" (quoted values may hold spaces), all of which must
    /// hold; email matches the primary address, orgUnitPath the unit and the units below it.
    /// </summary>
    private static IEnumerable<JsonObject> FilterUsers(JsonObject google, string? query)
    {
        var users = Items(google, "users");
        if (query == null)
        {
            return users;
        }
        foreach (Match clause in Regex.Matches(query, @"([\w.]+)\s*[=:]\s*('[^']*'|""[^""]*""|\S+)"))
        {
            var field = clause.Groups[1].Value;
            var value = clause.Groups[2].Value.Trim('\'', '"');
            users = (field.ToLowerInvariant() switch
            {
                "email" => users.Where(u => string.Equals(Str(u, "primaryEmail"), value, StringComparison.OrdinalIgnoreCase)),
                "orgunitpath" => users.Where(u => Str(u, "orgUnitPath") is { } p && (value == "/" || p == value || p.StartsWith(value.TrimEnd('/') + "/"))),
                _ => users.Where(u => string.Equals(PathValue(u, field), value, StringComparison.OrdinalIgnoreCase)),
            }).ToList();
        }
        return users;
    }

    private static (int, JsonObject) List(JsonObject google, string name, string kind, IEnumerable<JsonObject> items, string itemKind, IDictionary<string, string> query)
    {
        int? max = query.TryGetValue("maxResults", out var m) && int.TryParse(m, out var mr) ? mr : null;
        int? offset = query.TryGetValue("pageToken", out var t) && int.TryParse(t, out var o) ? o : null;
        var (page, next) = Page(items, google, max, name == "members" ? 200 : 100, offset);
        var result = new JsonObject { ["kind"] = kind };
        if (page.Count > 0)
        {
            result[name] = new JsonArray(page.Select(i => (JsonNode)WithKind(i, itemKind)).ToArray());
        }
        if (next != null)
        {
            result["nextPageToken"] = next.ToString();
        }
        return (200, result);
    }
}
