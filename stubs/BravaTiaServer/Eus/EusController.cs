// Stand-in for the BravaTia server's REST API that End-User Services calls (api/v1/..., the legacy XML
// message API, and cloud mode's config/server-url): answers from the users, features, projects and
// workstations held in eus-data.json; projects created and assigned are kept in memory.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc;

namespace BravaTiaServer.Eus;

[ApiController]
public class EusController : ControllerBase
{
    private static readonly JsonObject Data = JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Eus", "eus-data.json")),
        null, new JsonDocumentOptions { AllowTrailingCommas = true })!.AsObject();
    private static readonly object Lock = new();

    private static JsonArray Users => Data["users"]!.AsArray();
    private static JsonNode User(int id) => Users.FirstOrDefault(u => (int)u!["id"]! == id);
    private static JsonObject Page(IEnumerable<JsonNode> items) { var list = items.Select(i => i?.DeepClone()).ToArray(); return new JsonObject { ["data"] = new JsonArray(list), ["total"] = list.Length }; }
    private static JsonObject Wrap(JsonNode node) => new() { ["data"] = node?.DeepClone() };
    private string Origin => $"{Request.Scheme}://{Request.Host}";

    // security-url on premises (api/v1/config/...) and in cloud mode under the cloud location ({cloud}.bravatia.com/...)
    [HttpGet("api/v1/config/security-url"), HttpGet("{cloud}.bravatia.com/api/v1/config/security-url")]
    public IActionResult SecurityUrl() => Ok(new { useSecurity = true, securityUrl = Origin });

    [HttpGet("{cloud}.bravatia.com/api/v1/config/server-url")]
    public IActionResult ServerUrl() => Content(JsonSerializer.Serialize(Origin), "application/json");

    [HttpGet("api/v1/users/lookup")]
    public IActionResult UsersLookup() => Ok(Page(Users.Select(u => (JsonNode)new JsonObject { ["id"] = (int)u!["id"]!, ["name"] = (string)u["name"] })));

    [HttpGet("api/v1/users/{id:int}")]
    public IActionResult UserDetails(int id) => User(id) is { } u ? Ok(new JsonObject { ["user"] = u["details"]!.DeepClone() }) : NotFound();

    [HttpGet("api/v1/denials/user")]
    public IActionResult Denials([FromQuery] int userId) => Ok(new JsonObject { ["activity"] = User(userId)?["denials"]?.DeepClone() ?? new JsonArray() });

    [HttpGet("api/v1/features/useractivity")]
    public IActionResult Activity([FromQuery] int userId) => Ok(new JsonObject { ["activity"] = User(userId)?["activity"]?.DeepClone() ?? new JsonArray() });

    [HttpGet("api/v1/features/totalusage")]
    public IActionResult TotalUsage([FromQuery] int[] featureIds) => Ok(Page(Data["features"]!.AsArray()
        .Where(f => featureIds.Length == 0 || featureIds.Contains(int.Parse((string)f!["id"]!)))
        .Select(f => { var c = f!.DeepClone().AsObject(); c.Remove("usage"); return (JsonNode)c; })));

    [HttpGet("api/v1/features/usage")]
    public IActionResult Usage([FromQuery] int featureId) => Ok(Page(Data["features"]!.AsArray()
        .Where(f => (string)f!["id"] == featureId.ToString()).SelectMany(f => f!["usage"]!.AsArray())));

    [HttpPost("api/v1/features/by-vendor")]
    public IActionResult ByVendor([FromBody] JsonArray request)
    {
        // each item names a feature and its server, or leaves them out (EUS asks for the server names by vendor alone)
        static bool Asks(string asked, string value) => string.IsNullOrEmpty(asked) || asked == value;
        return Ok(Page(Data["arcGisFeatures"]!.AsArray().Where(f => request.Count == 0 || request.Any(r =>
            Asks((string)(r!["feature"] ?? r["Feature"]), (string)f!["featureName"]) && Asks((string)(r["server"] ?? r["Server"]), (string)f["serverName"])))));
    }

    [HttpGet("api/v1/projects/userprojects")]
    public IActionResult UserProjects([FromQuery] int userId)
    {
        lock (Lock)
        {
            var user = User(userId);
            var ids = user?["projects"]?.AsArray().Select(p => (int)p!).ToList() ?? [];
            return Ok(new JsonObject { ["activeProjectId"] = (int?)user?["activeProjectId"] ?? -1, ["data"] = new JsonArray(Data["projects"]!.AsArray().Where(p => ids.Contains((int)p!["id"]!)).Select(p => p!.DeepClone()).ToArray()) });
        }
    }

    [HttpGet("api/v1/projects/config")]
    public IActionResult ProjectsConfig() => Ok(new JsonObject { ["projectsSettings"] = Data["projectsSettings"]!.DeepClone() });

    [HttpGet("api/v1/projects/user-projects-usage")]
    public IActionResult ProjectsUsage([FromQuery] int userId) => Ok(new JsonObject { ["usage"] = User(userId)?["projectUsage"]?.DeepClone() ?? new JsonArray() });

    [HttpPost("api/v1/projects"), HttpPost("api/v1/projects/eus")]
    public IActionResult CreateProject([FromBody] JsonObject request)
    {
        lock (Lock)
        {
            var projects = Data["projects"]!.AsArray();
            var id = projects.Max(p => (int)p!["id"]!) + 1;
            projects.Add(new JsonObject { ["id"] = id, ["name"] = (string)(request["projectName"] ?? request["ProjectName"]) });
            return Ok(new { data = id });
        }
    }

    [HttpPost("api/v1/projects/AssignProject"), HttpPost("api/v1/projects/AssignProject/eus")]
    public IActionResult AssignProject([FromBody] JsonObject request)
    {
        lock (Lock)
        {
            var projectId = (int)(request["projectId"] ?? request["ProjectId"])!;
            var userIds = (request["userIDs"] ?? request["UserIDs"])!.AsArray().Select(u => (int)u!).ToList();
            foreach (var id in userIds)
                if (User(id)?["projects"] is JsonArray projects && projects.All(p => (int)p! != projectId))
                    projects.Add(projectId);
            return Ok(new { projectId, userIds });
        }
    }

    [HttpGet("api/v1/general-config/agent-policy")]
    public IActionResult AgentPolicy() => Ok(Data["agentPolicy"]);

    [HttpPost("api/v1/BravaTia.Server.Services/AdminAPI/web/IsUserInAdminRole")]
    public IActionResult IsAdmin([FromBody] JsonObject request)
    {
        var name = (string)(request["userName"] ?? request["UserName"]);
        return Ok(new { status = Users.Any(u => string.Equals((string)u!["name"], name, StringComparison.OrdinalIgnoreCase) && (bool?)u["isAdmin"] == true) });
    }

    [HttpGet("api/v1/vendors/names")]
    public IActionResult Vendors() => Ok(Wrap(Data["vendors"]));

    [HttpGet("api/v1/license-servers/list")]
    public IActionResult LicenseServers() => Ok(Wrap(Data["licenseServers"]));

    [HttpGet("api/v1/features/pooled-lookup")]
    public IActionResult PooledLookup() => Ok(Page(Data["pooledFeatures"]!.AsArray()));

    [HttpGet("api/v1/products/lookup")]
    public IActionResult Products() => Ok(Page(Data["products"]!.AsArray()));

    // Legacy XML message API: the body is the URL-encoded <ULM> message.
    [HttpPost("api/easyadminapi/postmessage")]
    public async Task<IActionResult> PostMessage()
    {
        var body = HttpUtility.UrlDecode(await new StreamReader(Request.Body).ReadToEndAsync());
        var type = XElement.Parse(body).Element("MESSAGE")?.Attribute("type")?.Value;
        if (type != "GetWorkstationsStatus3")
            return Content(new XElement("ULM", new XElement("ERROR", new XAttribute("message", "unknown message " + type))).ToString(), "text/xml");
        var workstations = new XElement("WORKSTATIONS", Data["workstations"]!.AsArray().Select(w => new XElement("WORKSTATION", new XAttribute("hostname", (string)w!))));
        return Content(new XElement("ULM", workstations).ToString(SaveOptions.DisableFormatting), "text/xml");
    }
}
