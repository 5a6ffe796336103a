/*
 * Exercises the system-configuration API of a shared running host: the approved configuration, the
 * server and database checks, database settings, notifications, security settings, certificate
 * upload, the Swagger document and validation failures. Server and Db build the query string and
 * body reused by several calls. Both point at the customer's MariaDB schema, named ldap_db_ plus
 * host.Customer.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ldap.Tests.Service;

[Collection(ServiceCollection.Name)]
public class SystemApiTests(ServiceHost host)
{
    /// <summary>
    /// The host is escaped because it contains a scheme and slashes; the port is taken from the
    /// host's own URL, so the checks call back into the test server.
    /// </summary>
    private string Server => $"JalderenServiceHost={Uri.EscapeDataString("http://127.0.0.1")}&JalderenServicePort={new Uri(host.ServerUrl).Port}";
    /// <summary>
    /// Serialized as the database settings body; its property names match the query parameters the
    /// db check sends.
    /// </summary>
    private object Db => new { DbType = "MySql", DbServer = "127.0.0.1", DbPort = 3306, DbName = "ldap_db_" + host.Customer, DbUser = "bravatia", DbPassword = "bravatia", AllowMySqlNoneSsl = true };

    /// <summary>
    /// The saved approval (general save at start) and the BravaTia-server, UGS, DSS-changed and DB
    /// checks against the stand-in and MariaDB; the DB save, DB names and the DB upgrade job.
    /// </summary>
    [Fact]
    public async Task ConfigAndChecks()
    {
        var config = await host.Get("api/system/config");
        Assert.True((bool)config["ldapServiceApproved"]);
        // The stored service GUID must equal the one host.StandIn() reports as approved.
        Assert.Equal((string)(await host.StandIn())["approvedGuid"], (string)config["ldapServiceGuid"]);
        // The password comes back masked in the returned configuration.
        Assert.Equal("***", (string)config["dbPassword"]);
        Assert.False((bool)(await host.Get("api/system/config/security-properties"))["useSecurity"]);
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.GetAsync("api/system/config/jalderen/check?" + Server)).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.GetAsync("api/system/config/ugs/check?" + Server)).StatusCode);
        Assert.True((bool)await host.Get("api/system/config/dss-changed-check?" + Server));
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.GetAsync("api/system/config/db/check?DbType=MySql&DbServer=127.0.0.1&DbPort=3306&DbUser=bravatia&DbPassword=bravatia&AllowMySqlNoneSsl=true&DbName=ldap_db_" + host.Customer)).StatusCode);
        // Saving the database settings returns 204; the names call then lists the server's
        // schemas, which must include the customer's.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/system/config/db", Db)).StatusCode);
        var names = await host.Post("api/system/config/db-names", Db);
        Assert.Contains("ldap_db_" + host.Customer, names.AsArray().Select(n => (string)n));
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.PatchAsJsonAsync("api/system/upgrade", Db)).StatusCode);
    }

    /// <summary>Notifications saved and read back, the security settings saved (to the DB), a certificate uploaded.</summary>
    [Fact]
    public async Task SavedSettings()
    {
        var notifications = new { NotificationsEnabled = true, NotificationEmails = new[] { "ops@example.org" } };
        Assert.Equal(HttpStatusCode.OK, (await host.Client.PutAsJsonAsync("api/system/config/notifications", notifications)).StatusCode);
        Assert.Equal("ops@example.org", (string)(await host.Get("api/system/config/notifications"))["notificationEmails"][0]);
        // Turns notifications back off with an empty list after the check; the status of this call
        // is not asserted.
        await host.Client.PutAsJsonAsync("api/system/config/notifications", new { NotificationsEnabled = false, NotificationEmails = Array.Empty<string>() });

        var auth = new { EnableSecurity = false, Authority = host.ServerUrl, Audience = "ldap-service", ClientId = "ldap", ClientSecret = "secret", ClientScope = "api" };
        // The anonymous client gets 200 here, so this endpoint answers without a token in this
        // setup.
        Assert.Equal(HttpStatusCode.OK, (await host.Anonymous.PutAsJsonAsync("api/security/configure", auth)).StatusCode);
        using (var scope = host.Services.CreateScope())
            Assert.Contains(host.ServerUrl, (await scope.ServiceProvider.GetRequiredService<IConfigWorker>().GetConfigSettingByNameAsync(Utils.AuthJsonConfigName)).ConfigVal);

        var file = new ByteArrayContent(new byte[] { 1, 2, 3 });
        file.Headers.ContentType = new MediaTypeHeaderValue("application/x-pkcs12");
        var upload = await host.Client.PostAsync("api/system/config/upload-certificate", new MultipartFormDataContent { { file, "certificate", "dss.pfx" } });
        Assert.Equal(HttpStatusCode.Created, upload.StatusCode);
        // The response gives the saved file's path; a length of 3 matches the three bytes
        // uploaded.
        Assert.Equal(3, new FileInfo((string)(await host.Json(upload))["path"]).Length);
    }

    /// <summary>The Swagger document lists the API (the certificate upload's form file among it).</summary>
    [Fact]
    public async Task SwaggerDocument() =>
        Assert.Contains("/api/system/config/upload-certificate", await host.Anonymous.GetStringAsync("swagger/v1/swagger.json"));

    /// <summary>The general-config and notification validators refuse what the saves cannot use.</summary>
    [Theory]
    [InlineData("general", "{\"JalderenServiceHost\":\"127.0.0.1\",\"JalderenServicePort\":5100,\"LdapServiceHost\":\"http://127.0.0.1\",\"Kestrel\":{\"Port\":8080}}")]
    [InlineData("general", "{\"JalderenServiceHost\":\"http://127.0.0.1\",\"JalderenServicePort\":5100,\"LdapServiceHost\":\"127.0.0.1\",\"Kestrel\":{\"Port\":8080}}")]
    [InlineData("general", "{\"JalderenServiceHost\":\"http://127.0.0.1\",\"JalderenServicePort\":5100,\"LdapServiceHost\":\"http://127.0.0.1\"}")]
    [InlineData("notifications", "{\"NotificationsEnabled\":true,\"NotificationEmails\":[]}")]
    [InlineData("notifications", "{\"NotificationsEnabled\":false,\"NotificationEmails\":[\"not an address\"]}")]
    public async Task InvalidSettingsRefused(string path, string body)
    {
        // Each case breaks one rule: a host without a scheme (once for each host setting), a
        // missing Kestrel section, notifications on with no address, or a malformed address even
        // while notifications are off.
        var content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
        var response = path == "general" ? await host.Client.PatchAsync("api/system/config/general", content) : await host.Client.PutAsync("api/system/config/notifications", content);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }
}
