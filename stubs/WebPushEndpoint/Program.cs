// Stand-in for a browser push service: the endpoint that a web-push subscription points at
// (http://127.0.0.1:5600/push/{id}). It accepts each push message (201, as push services answer) and
// records its headers and encrypted body size; GET /push/{id} lists what the subscription received.
using System.Collections.Concurrent;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5600");
var app = builder.Build();
var received = new ConcurrentDictionary<string, ConcurrentQueue<object>>();

app.MapPost("/push/{id}", async (string id, HttpRequest request) =>
{
    using var body = new MemoryStream();
    await request.Body.CopyToAsync(body);
    received.GetOrAdd(id, _ => new()).Enqueue(new
    {
        authorization = request.Headers.Authorization.ToString(),
        contentEncoding = request.Headers.ContentEncoding.ToString(),
        ttl = request.Headers["TTL"].ToString(),
        bodyLength = body.Length
    });
    return Results.Created($"/push/{id}", null);
});
app.MapGet("/push/{id}", (string id) => received.TryGetValue(id, out var list) ? Results.Ok(list) : Results.Ok(Array.Empty<object>()));
app.Run();
