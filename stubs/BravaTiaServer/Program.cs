// Stand-in for the BravaTia server ("JALDEREN"): a small ASP.NET Core program bound to 127.0.0.1 that
// serves the routes the LDAP Service, EUS and the External Platform Service call, keeping what it is
// sent and answering from it, plus the identity token endpoint (Identity/). Each program's routes
// live in their own folder. Start: dotnet run -- --urls http://127.0.0.1:5100
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5100");
builder.Services.AddControllers();
builder.Services.AddSingleton<BravaTiaServer.Identity.TokenIssuer>();
builder.Services.AddSingleton<BravaTiaServer.ExtPlatform.ExtPlatformStore>();
var app = builder.Build();
app.MapControllers();
app.Run();

public partial class Program { }
