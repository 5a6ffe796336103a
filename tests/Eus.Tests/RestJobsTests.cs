/*
 * Checks the REST endpoints of the on-premises EUS that the dashboard and settings page call. Read
 * endpoints must answer 200 with a known fragment of the server's data, licenseInUse must follow
 * its validator, settings written through the API must read back and reach settings.json, and
 * project creation must depend on the user. All requests go through the fixture's Send with its
 * username header.
 */
using System.Net;
using Xunit;
using static Eus.Tests.EusFixture;

namespace Eus.Tests;

/// <summary>The REST jobs of the dashboard and the settings page, on premises, answered from the stand-in server's data.</summary>
[Collection("eus")]
public class RestJobsTests(EusFixture eus)
{
    /// <summary>
    /// Each row gives the method, the path and a fragment that the body must contain; JSON answers
    /// use camelCase names.
    /// </summary>
    [Theory]
    [InlineData("GET", "/Info", "Connected Agents")]
    [InlineData("GET", "/api/v1/config", "\"identityUrl\":\"http://127.0.0.1:5100\"")]
    [InlineData("GET", "/api/v1/config/settingsPermissions", "\"showSettingsPage\":true")]
    [InlineData("GET", "/api/v1/config/sslConfig", "\"useSsl\":false")]
    [InlineData("GET", "/api/v1/config/namedUserLicenseUsageConfig", "\"showUsageInformation\":false")]
    [InlineData("GET", "/api/v1/config/arcgis-defaults", "prohibitUsersFromChangingArcGisLevel")]
    [InlineData("GET", "/api/v1/config/mobile-qr?path=/dashboard", "iVBOR")]
    [InlineData("GET", "/api/v1/Dashboard/agent-policies", "\"agentHideSetArcGisLevel\":false")]
    [InlineData("GET", "/api/v1/Dashboard/licenseRepository", "\"name\":\"desktopAdvP\"")]
    [InlineData("GET", "/api/v1/Dashboard/licenseInUse?FeatureId=101", "\"workstation\":\"ws-alice\"")]
    [InlineData("POST", "/api/v1/Dashboard/user", "\"department\":\"GIS\"")]
    [InlineData("POST", "/api/v1/Dashboard/licenseActivity", "\"usageTime\":\"01:50:00\"")]
    [InlineData("POST", "/api/v1/Dashboard/denials", "\"name\":\"desktopAdvP\"")]
    [InlineData("GET", "/api/v1/Dashboard/workstations", "[{\"hostname\":\"ws-alice\"},{\"hostname\":\"ws-bob\"}]")]
    [InlineData("GET", "/api/v1/Dashboard/vendor-names", "[\"ARCGIS\",\"FLEXLM\"]")]
    [InlineData("GET", "/api/v1/Dashboard/license-servers-lookup", "\"lmType\":\"FlexLM\"")]
    [InlineData("GET", "/api/v1/Dashboard/pooled-features-lookup", "\"serverName\":\"lic1\"")]
    [InlineData("GET", "/api/v1/products/lookup", "\"name\":\"ArcGIS Pro\"")]
    [InlineData("GET", "/api/v1/PushNotification/use-push-notifications", "true")]
    [InlineData("GET", "/api/v1/users/lookup", "{\"id\":2,\"name\":\"bob\"}")]
    [InlineData("GET", "/api/v1/Projects/settings", "\"allowCreateProject\":true")]
    [InlineData("GET", "/api/v1/Projects/all-projects-usage?timeFrame=1", "\"usageHoursAsString\":\"1:30:00\"")]
    [InlineData("GET", "/api/v1/arcGis/arcGis-servers", "{\"serverName\":\"lic1\"}")]
    [InlineData("POST", "/api/v1/arcGis/arcGis-availability", "\"featureDisplayName\":\"ArcGIS Pro Basic\",\"availability\":9")]
    public async Task ServesEachReadJob(string method, string path, string expected)
    {
        // The user endpoint takes a JSON number, the availability endpoint its own form, any other
        // POST a form with timeFrame 1, and GETs no body.
        HttpContent content = path switch
        {
            "/api/v1/Dashboard/user" => new StringContent("1", System.Text.Encoding.UTF8, "application/json"),
            "/api/v1/arcGis/arcGis-availability" => new FormUrlEncodedContent(new Dictionary<string, string> { ["isProSelected"] = "true", ["server"] = "lic1" }),
            _ when method == "POST" => new FormUrlEncodedContent(new Dictionary<string, string> { ["timeFrame"] = "1" }),
            _ => null
        };
        var response = await eus.Send(new HttpMethod(method), OnPrem + path, content: content);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains(expected, await response.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData("101", HttpStatusCode.OK)]
    [InlineData("102", HttpStatusCode.BadRequest)] // named-user usage is hidden while showNamedLicenseUsageInformation is off
    [InlineData("", HttpStatusCode.BadRequest)]
    public async Task LicenseInUseFollowsItsValidator(string featureId, HttpStatusCode expected) =>
        Assert.Equal(expected, (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/Dashboard/licenseInUse?FeatureId=" + featureId)).StatusCode);

    [Fact]
    public async Task SettingsAreWrittenAndReadBack()
    {
        // Multipart form carrying the SSL flag, the PFX password and a freshly made certificate
        // file.
        using var pfx = new MultipartFormDataContent
        {
            { new StringContent("false"), "UseSsl" }, { new StringContent("pfx-pass"), "CertificatePassword" },
            { new ByteArrayContent(SelfSignedPfx("pfx-pass")), "Certificate", "certificate.pfx" }
        };
        var ssl = await eus.Send(HttpMethod.Put, OnPrem + "/api/v1/config/sslConfig", content: pfx);
        // The answer says a restart is needed, and the certificate is saved in an ssl-certificate
        // folder next to the binaries.
        Assert.Contains("\"requiresRestart\":true", await ssl.Content.ReadAsStringAsync());
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "ssl-certificate", "certificate.pfx")));

        // The level location is sent as the number 1 and read back as 1, but settings.json stores
        // it by the name SystemEnvironmentVariable.
        var arcGis = await eus.Send(HttpMethod.Put, OnPrem + "/api/v1/config/arcgis-defaults",
            content: Json("{\"defaultArcGisLevelLocation\":1,\"prohibitUsersFromChangingArcGisLevel\":true}"));
        Assert.Equal(HttpStatusCode.NoContent, arcGis.StatusCode);
        Assert.Contains("\"defaultArcGisLevelLocation\":1", await (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/config/arcgis-defaults")).Content.ReadAsStringAsync());
        Assert.Contains("\"defaultArcGisLevelLocation\": \"SystemEnvironmentVariable\"", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));

        // With the prohibit flag now on, setting a level is refused with 400.
        var prohibited = await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/arcGis/SetArcGisLevel", content: new FormUrlEncodedContent(
            new Dictionary<string, string> { ["FeatureName"] = "desktopBasicP", ["LocationType"] = "Registry" }));
        Assert.Equal(HttpStatusCode.BadRequest, prohibited.StatusCode);

        // Toggling true and then false proves the write and leaves false, which the read test
        // expects for this setting.
        foreach (var show in new[] { "true", "false" })
        {
            await eus.Send(HttpMethod.Put, OnPrem + "/api/v1/config/namedUserLicenseUsageConfig", content: Json($"{{\"showUsageInformation\":{show}}}"));
            Assert.Contains(show, await (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/config/namedUserLicenseUsageConfig")).Content.ReadAsStringAsync());
        }

        // A body without defaultArcGisLevelLocation is rejected with 400.
        var missing = await eus.Send(HttpMethod.Put, OnPrem + "/api/v1/config/arcgis-defaults", content: Json("{\"prohibitUsersFromChangingArcGisLevel\":true}"));
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
    }

    [Fact]
    public async Task ProjectIsCreatedAndAssignedToTheUser()
    {
        var created = await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/Projects?projectName=Viaduct", "bob");
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        Assert.Contains("Viaduct", await (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/Projects", "bob")).Content.ReadAsStringAsync());
        // A username the server doesn't know is forbidden to create a project.
        Assert.Equal(HttpStatusCode.Forbidden, (await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/Projects?projectName=X", "nobody")).StatusCode);
    }

    internal static StringContent Json(string json) => new(json, System.Text.Encoding.UTF8, "application/json");

    /// <summary>
    /// Builds a 2048-bit RSA certificate signed with SHA-256, valid for one day, and exports it as
    /// a PFX protected by the given password.
    /// </summary>
    private static byte[] SelfSignedPfx(string password)
    {
        using var key = System.Security.Cryptography.RSA.Create(2048);
        var request = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=eus", key,
            System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        using var cert = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
        return cert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, password);
    }
}
