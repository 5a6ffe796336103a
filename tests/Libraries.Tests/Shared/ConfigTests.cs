/*
 * Tests the shared Config class against the settings.json next to the test binaries: values read
 * at construction, cloud mode derived from CloudLocation, and updates persisted to that file.
 */
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.Config.Requests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Libraries.Tests.Shared;

public class ConfigTests
{
    private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "settings.json");

    [Fact]
    public void ReadsSettingsFromTheBinariesFolder()
    {
        var config = new BravaTia.Shared.Config.Config();
        // These values come from the settings.json in the binaries folder, so changing that file
        // changes these expectations.
        Assert.Equal("http://127.0.0.1:5100/api/v1/", config.ServerBaseAddress);
        Assert.Equal(5400, config.Port);
        Assert.False(config.UseSecurity);
    }

    [Theory]
    [InlineData("https://eu.BravaTia.com/", true)]
    [InlineData("http://127.0.0.1:5100", false)]
    [InlineData(null, false)]
    public void CloudModeFollowsTheCloudLocationAndForcesSecurity(string location, bool cloud)
    {
        var config = new BravaTia.Shared.Config.Config { CloudLocation = location };
        Assert.Equal(cloud, config.IsCloudMode);
        // A cloud location turns on cloud mode and UseSecurity with it; null or a local server URL
        // leaves both off.
        Assert.Equal(cloud, config.UseSecurity);
    }

    [Fact]
    public async Task UpdatesAreWrittenToTheFileAndReadBack()
    {
        // The file is saved up front and written back in finally, because the updates change it on
        // disk for every later test.
        var original = File.ReadAllText(SettingsPath);
        try
        {
            var config = new BravaTia.Shared.Config.Config();
            await config.UpdateSslConfig(new NewSslSettingsRequest { UseSsl = true, CertificatePassword = "p@ss" }, false);
            await config.UpdateArGisLevelLocationConfig(new AdminArcGisLevelSettingsRequest
                { DefaultArcGisLevelLocation = ArcGisLevelLocationType.UserEnvironmentVariable, ProhibitUsersFromChangingArcGisLevel = true }, false);

            var file = JObject.Parse(File.ReadAllText(SettingsPath));
            // The stored password differs from the one set, yet a fresh Config reads it back as
            // set, so it is transformed on write and reversed on read.
            Assert.NotEqual("p@ss", (string)file["ssl"]["certificatePassword"]);
            Assert.Equal("UserEnvironmentVariable", (string)file["general"]["defaultArcGisLevelLocation"]);

            var reread = new BravaTia.Shared.Config.Config();
            Assert.True(reread.UseSsl);
            Assert.Equal("p@ss", reread.CertificatePassword);
            Assert.True(reread.ProhibitUsersFromChangingArcGisLevel);
            Assert.Equal("UserEnvironmentVariable", reread.DefaultArcGisLevelLocation);

            // a key missing from settings.json makes the update fail
            var ex = await Assert.ThrowsAsync<Exception>(() => config.UpdateUserLicenseUsageConfig(new NamedUserLicenseUsageSettingsRequest(), false));
            Assert.StartsWith("Failed to update settings.json file", ex.Message);
        }
        finally
        {
            File.WriteAllText(SettingsPath, original);
        }
    }
}
