// Stands in for the BrokerHub (the hub the Cloud Broker Agent reports to) and its identity token
// endpoint, and for the SaaS vendors' portals the agent's plug-ins read (under vendor/). It keeps
// every report it is sent (readable back under hub/received/{kind}), hands the commands queued
// under hub/commands to the agent once, records the command results the agent sends back,
// answers 503 while switched offline (hub/offline/true) and 500 to the reports of a kind switched
// failing (hub/failing/{kind}/true). Request bodies may be gzip JSON.
// Start: dotnet run --project stubs/BrokerHub -- --urls http://127.0.0.1:5200 [--UseSecurity true]
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BrokerHub;

public static class BrokerHubApp
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5200");
        // The agent reads the hub's answers case-sensitively, in the names it sends.
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();

        var useSecurity = app.Configuration.GetValue("UseSecurity", false);
        var offline = false;
        var failing = new ConcurrentDictionary<string, bool>();
        var tokens = new ConcurrentDictionary<string, string>();
        var received = new ConcurrentDictionary<string, ConcurrentQueue<JsonNode>>();
        var commands = new ConcurrentQueue<JsonNode>();
        // Vendor data is keyed by the plug-in name without case: the plug-ins read vendor/{name in lower case}.
        var vendors = new ConcurrentDictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
        byte[] installer = null;
        string installerName = null;

        void Keep(string kind, JsonNode body) => received.GetOrAdd(kind, _ => new()).Enqueue(body);

        app.Use(async (context, next) =>
        {
            if (context.Request.Headers.ContentEncoding == "gzip")
            {
                context.Request.Body = new GZipStream(context.Request.Body, CompressionMode.Decompress);
                context.Request.Headers.Remove("Content-Encoding");
            }

            if (context.Request.Path.StartsWithSegments("/api"))
            {
                if (offline)
                {
                    context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
                    return;
                }

                var auth = context.Request.Headers.Authorization.ToString();
                if (useSecurity && !context.Request.Path.StartsWithSegments("/api/v1/config/security-url") &&
                    !(auth.StartsWith("Bearer ") && tokens.ContainsKey(auth[7..])))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
            }

            await next();
        });

        // Hub API the agent calls.
        app.MapGet("api/v1/config/security-url", (HttpRequest request) =>
            Results.Json(new { SecurityUrl = $"{request.Scheme}://{request.Host}", UseSecurity = useSecurity, IsCloudMode = false }));
        app.MapGet("api/v1/config/security-test", () => Results.Ok("ok"));
        app.MapPost("connect/token", (HttpRequest request) =>
        {
            // The client id comes in the form or, by default from IdentityModel, in a Basic header.
            var basic = request.Headers.Authorization.ToString();
            var clientId = basic.StartsWith("Basic ")
                ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..])).Split(':')[0]
                : request.Form["client_id"].ToString();
            if (string.IsNullOrEmpty(clientId))
                return Results.BadRequest(new { error = "invalid_client" });
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = clientId;
            return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope = request.Form["scope"].ToString() });
        });
        app.MapGet("api/v2/cloudbroker/commands", () =>
        {
            var pending = new List<JsonNode>();
            while (commands.TryDequeue(out var command))
                pending.Add(command);
            return Results.Json(new { Commands = pending });
        });
        app.MapPatch("api/v2/cloudbroker/commands", (JsonNode body) => { Keep("commandresults", body); return Results.Ok(); });
        app.MapPost("api/v2/cloudbroker/{kind}", (string kind, JsonNode body) =>
        {
            if (kind is not ("configuration" or "composite" or "lac" or "alert" or "usagereport"))
                return Results.NotFound();
            if (failing.GetValueOrDefault(kind))
                return Results.StatusCode(StatusCodes.Status500InternalServerError);
            Keep(kind, body);
            return Results.Ok();
        });
        app.MapPost("api/v3/aiproxy/usage", (JsonNode body) => { Keep("aiusage", body); return Results.Ok(); });
        app.MapGet("api/v2/cloudbrokerupdater/installer", () =>
            installer == null ? Results.NotFound() : Results.File(installer, "application/octet-stream", installerName));

        // Control of the stand-in, for tests and runs.
        app.MapPost("hub/commands", (JsonNode command) => { commands.Enqueue(command); return Results.Ok(); });
        app.MapGet("hub/received/{kind}", (string kind) => Results.Json(received.TryGetValue(kind, out var list) ? list.ToArray() : []));
        app.MapPost("hub/offline/{value}", (bool value) => { offline = value; return Results.Ok(); });
        app.MapPost("hub/failing/{kind}/{value}", (string kind, bool value) => { failing[kind] = value; return Results.Ok(); });
        app.MapPut("hub/installer/{fileName}", async (string fileName, HttpRequest request) =>
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            (installer, installerName) = (buffer.ToArray(), fileName);
            return Results.Ok();
        });

        // The vendors' portals: licences (with their users), tenants and AI usage per plug-in, set
        // with PUT and read by the plug-ins; LAC rules posted to a vendor are kept as "lac-{vendor}".
        app.MapPut("vendor/{vendor}/{data}", (string vendor, string data, JsonNode body) => { vendors[$"{vendor}/{data}"] = body; return Results.Ok(); });
        app.MapGet("vendor/{vendor}/{data}", (string vendor, string data) =>
            data == "check"
                ? Results.Ok("ok")
                : Results.Json(vendors.GetValueOrDefault($"{vendor}/{data}") ?? SampleVendorData(data)));
        app.MapPost("vendor/{vendor}/lac", (string vendor, JsonNode body) => { Keep($"lac-{vendor}", body); return Results.Ok(); });

        return app;
    }

    /// <summary>
    /// What a vendor lists until a test or user sets its data.
    /// </summary>
    private static JsonNode SampleVendorData(string data) => data switch
    {
        "licenses" => JsonNode.Parse($$"""
            [{ "Name": "Professional", "Version": "2025", "Total": 10, "ExpirationDate": "2030-01-01T00:00:00Z", "Tenant": "t1-Acme",
               "Users": [ { "Username": "alice", "Workstation": "ws-alice", "NumberOfLicenses": 1, "CreatedAt": "{{DateTime.UtcNow.AddHours(-1):o}}" },
                          { "Username": "bob", "Workstation": "ws-bob", "NumberOfLicenses": 2, "CreatedAt": "{{DateTime.UtcNow.AddHours(-2):o}}" } ] }]
            """),
        "tenants" => JsonNode.Parse("""["t1-Acme", "t2-Globex"]"""),
        "ai-usage" => JsonNode.Parse($$"""
            [{ "User": "alice@acme.test", "Date": "{{DateTime.UtcNow.AddMinutes(-30):o}}", "Model": "gpt-4o", "InputTokens": 1200, "OutputTokens": 300, "TotalTokens": 1500, "Cost": 0.02 }]
            """),
        _ => null
    };
}
