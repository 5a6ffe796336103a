// Stand-in for a ServiceNow instance: the REST calls the External Platform Service makes (the hello
// path of its connection test, the OAuth2 token endpoint, the import insert and the transform), with
// Basic and OAuth2 bearer authentication. It keeps what it is sent (GET stand-in/received shows it).
// The service reaches the insert and transform on the scheme's default port, so it listens on
// 127.0.0.1:80 unless --urls says otherwise.
// Start: dotnet run -- [--urls http://127.0.0.1:80] [--User admin --Password admin --ClientId bravatia --ClientSecret secret]
namespace ServiceNowStandIn;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:80");
        builder.Services.AddControllers();
        builder.Services.AddSingleton<ServiceNowStore>();
        var app = builder.Build();
        app.MapControllers();
        app.Run();
    }
}
