// Stand-in for ServiceNow's REST endpoints that the External Platform Service calls: the scripted
// hello path, the OAuth2 token endpoint (password and refresh_token grants), the import insert
// (?table_name=) and the transform. Unauthenticated calls get ServiceNow's 401 error body.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;

namespace ServiceNowStandIn;

[ApiController]
public class ServiceNowController(ServiceNowStore store) : ControllerBase
{
    private const string Api = "api/x_brava_ext_plat/connector/";

    [HttpGet(Api + "hello")]
    public IActionResult Hello() =>
        Authorized() ? Ok(new { result = new { message = "hello from ServiceNow" } }) : NotAuthenticated();

    [HttpPost(Api + "insert")]
    public async Task<IActionResult> Insert([FromQuery(Name = "table_name")] string tableName)
    {
        if (!Authorized())
            return NotAuthenticated();
        var body = await JsonNode.ParseAsync(Request.Body);
        store.Inserts.Enqueue((tableName, body));
        return StatusCode(201, new { result = new { table = tableName, status = "inserted" } });
    }

    [HttpPost(Api + "transform")]
    public IActionResult Transform()
    {
        if (!Authorized())
            return NotAuthenticated();
        store.Transforms.Enqueue(DateTime.UtcNow);
        return Ok(new { result = new { message = "transform started", rows = store.Inserts.Count } });
    }

    [HttpPost("oauth_token.do")]
    public IActionResult Token([FromForm] IFormCollection form)
    {
        // The client may authenticate in the form or with a Basic header.
        var header = Request.Headers.Authorization.ToString();
        var client = header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
            ? Uri.UnescapeDataString(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim())))
            : form["client_id"] + ":" + form["client_secret"];
        if (client != store.ClientId + ":" + store.ClientSecret)
            return Unauthorized(new { error = "invalid_client", error_description = "access_denied" });
        var valid = form["grant_type"] == "password"
            ? form["username"] == store.User && form["password"] == store.Password
            : form["grant_type"] == "refresh_token" && store.RefreshTokens.TryRemove(form["refresh_token"].ToString(), out _);
        if (!valid)
            return Unauthorized(new { error = "invalid_grant", error_description = "access_denied" });
        var (access, refresh) = store.IssueTokens();
        return Ok(new
        {
            access_token = access,
            refresh_token = refresh,
            scope = form["scope"].ToString(),
            token_type = "Bearer",
            expires_in = (int)store.TokenLifetime.TotalSeconds
        });
    }

    [HttpGet("stand-in/received")]
    public IActionResult Received() => Ok(new
    {
        inserts = store.Inserts.Select(i => new { table = i.Table, body = i.Body }),
        transforms = store.Transforms.Count
    });

    private bool Authorized() => store.IsAuthorized(Request.Headers.Authorization.ToString());

    private IActionResult NotAuthenticated() => Unauthorized(new
    {
        error = new { message = "User Not Authenticated", detail = "Required to provide Auth information" },
        status = "failure"
    });
}
