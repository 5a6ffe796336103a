// Stand-in for the cloud directories the LDAP Agent's connectors call: Microsoft Graph v1.0 and its
// token endpoint (016), the Google Admin Directory API, its batch endpoint and token endpoint (010),
// and the Okta management API and its token endpoint (032). A small ASP.NET Core program bound to
// 127.0.0.1 over https (Okta's connector always calls https on port 443, and MSAL wants an https
// authority), answering from the JSON directory file it is given. The certificate comes from
// scripts/services.d/clouddirs.sh.
// Start: dotnet run --project stubs/CloudDirectories -- [--directory file.json] [--ports 5300,443]
//        [--certDir /var/lib/bravatia/clouddirs]
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace CloudDirectories;

public static class CloudDirectoriesServer
{
    public const string DefaultCertDir = "/var/lib/bravatia/clouddirs";

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var config = builder.Configuration;
        var certDir = config["certDir"] ?? DefaultCertDir;
        var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(certDir, "server.crt"), Path.Combine(certDir, "server.key"));
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            foreach (var port in (config["ports"] ?? "5300,443").Split(','))
            {
                kestrel.Listen(IPAddress.Loopback, int.Parse(port), listen => listen.UseHttps(certificate));
            }
        });
        var directoryFile = config["directory"] ?? Path.Combine(AppContext.BaseDirectory, "directory.json");
        var directory = new DirectoryData(JsonNode.Parse(File.ReadAllText(directoryFile))!.AsObject());
        builder.Services.AddSingleton(directory);

        var app = builder.Build();
        GraphRoutes.Map(app, directory);
        GoogleRoutes.Map(app, directory);
        OktaRoutes.Map(app, directory);
        return app;
    }
}
