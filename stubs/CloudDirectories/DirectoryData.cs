// Stand-in helper: the directory file's three sections, the tokens issued for each, and the
// paging and filtering the three APIs share.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudDirectories;

public class DirectoryData
{
    private readonly ConcurrentDictionary<string, string> _tokens = new();

    public DirectoryData(JsonObject root)
    {
        Graph = root["graph"]?.AsObject() ?? new JsonObject();
        Google = root["google"]?.AsObject() ?? new JsonObject();
        Okta = root["okta"]?.AsObject() ?? new JsonObject();
    }

    public JsonObject Graph { get; }
    public JsonObject Google { get; }
    public JsonObject Okta { get; }

    public string IssueToken(string directory)
    {
        var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
        _tokens[token] = directory;
        return token;
    }

    /// <summary>
    /// True when the request carries a bearer token this stand-in issued for the directory.
    /// </summary>
    public bool IsAuthorized(HttpRequest request, string directory)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && _tokens.TryGetValue(header.Substring(7), out var issuedFor) && issuedFor == directory;
    }

    public static IEnumerable<JsonObject> Items(JsonObject section, string name) =>
        section[name]?.AsArray().Select(n => n!.AsObject()) ?? Enumerable.Empty<JsonObject>();

    public static string? Str(JsonObject item, string name) => item[name]?.GetValue<object>()?.ToString();

    /// <summary>
    /// A page of at most the asked size, capped at the section's maxPageSize (as the real services
    /// cap theirs); the next offset is null on the last page.
    /// </summary>
    public static (List<JsonObject> Page, int? Next) Page(IEnumerable<JsonObject> items, JsonObject section, int? asked, int defaultSize, int? offset)
    {
        var cap = (int?)section["maxPageSize"] ?? int.MaxValue;
        var size = Math.Max(1, Math.Min(asked ?? defaultSize, cap));
        var all = items.ToList();
        var start = offset ?? 0;
        var page = all.Skip(start).Take(size).ToList();
        return (page, start + size < all.Count ? start + size : null);
    }

    /// <summary>
    /// A copy of the item without the stand-in's own membership list, optionally only the selected
    /// properties (case-insensitive; "*" or none selects all).
    /// </summary>
    public static JsonObject Output(JsonObject item, string membersKey, IEnumerable<string>? select = null)
    {
        var names = select?.Where(s => s.Length > 0 && s != "*").ToHashSet(StringComparer.OrdinalIgnoreCase);
        var result = new JsonObject();
        foreach (var (key, value) in item)
        {
            if (key != membersKey && (names == null || names.Count == 0 || names.Contains(key)))
            {
                result[key] = value?.DeepClone();
            }
        }
        return result;
    }

    /// <summary>
    /// Reads a value by a dotted path such as "profile.login" or "name.fullName" (case-insensitive).
    /// </summary>
    public static string? PathValue(JsonObject item, string path)
    {
        JsonNode? node = item;
        foreach (var part in path.Split('.'))
        {
            node = node is JsonObject o ? o.FirstOrDefault(p => p.Key.Equals(part, StringComparison.OrdinalIgnoreCase)).Value : null;
        }
        return node?.ToString();
    }

    /// <summary>
    /// The claims of a JWT's payload (the signature is not checked).
    /// </summary>
    public static JsonObject? JwtPayload(string? jwt)
    {
        var parts = jwt?.Split('.');
        if (parts == null || parts.Length < 2)
        {
            return null;
        }
        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload += new string('=', (4 - payload.Length % 4) % 4);
        return JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))?.AsObject();
    }

    public static IResult Json(JsonNode node, int status = 200) =>
        Results.Text(node.ToJsonString(new JsonSerializerOptions { WriteIndented = false }), "application/json", Encoding.UTF8, status);
}
