/*
 * Drives each controller and background job of the service through the shared ExtPlatformHost. The
 * tests check results in the two recording hosts, the rewritten settings file and
 * kettle.properties. State persists across tests: credentials, recorded messages and ServiceNow
 * inserts pile up. Each test therefore uses its own SyncId, counts messages before acting, or
 * restores a setting it changed.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Jobs;
using Quartz;

namespace ExtPlatform.Tests;

/// <summary>
/// Each job of the External Platform Service through its real host and the stand-ins.
/// </summary>
[Collection("ExtPlatform")]
public class ServiceJobsTests(ExtPlatformHost host)
{
    [Fact]
    public async Task Config_ReadsSavedSettings_SaveIsRefusedByLicenceCheck_ProxySettingsAreSavedEncrypted()
    {
        // The user name comes from the shipped settings; the address is read so the refused saves
        // can send it back unchanged.
        var config = await host.GetAsync("api/config");
        Assert.Equal("extplatform", (string)config["user"]);
        var address = (string)config["address"];

        // Test and save are both refused by the server host's licence answer, and the address read
        // again afterwards shows nothing was stored.
        foreach (var path in new[] { "api/config/test", "api/config/save" })
        {
            var refused = await host.PostAsync(path, new { Address = address, UseAcl = false });
            Assert.Equal("ServiceNow is not licensed in BravaTia server", (string)refused["errorMessage"]);
        }
        Assert.Equal(address, (string)(await host.GetAsync("api/config"))["address"]);

        var saved = await host.PostAsync("api/config/save_proxy_settings",
            new { UseProxy = false, ProxyUrl = "http://127.0.0.1:3128", UseCredentials = true, UserName = "proxy-user", Password = "p" });
        Assert.False((bool)saved["hasError"]);
        var proxy = await host.GetAsync("api/config/get_proxy_settings");
        // The URL comes back with a trailing slash added. The user name must not appear in plain
        // text in the settings file, so it is stored encrypted.
        Assert.Equal(("http://127.0.0.1:3128/", "proxy-user"), ((string)proxy["proxyUrl"], (string)proxy["userName"]));
        Assert.DoesNotContain("proxy-user", File.ReadAllText(host.Settings));
        Assert.Equal("1.0.0.0", await host.Client.GetStringAsync("api/config/version"));
    }

    [Theory]
    [InlineData("api/connectiontest", "Basic", "admin", null)]
    [InlineData("api/connectiontest", "Basic", "wrong", "User Not Authenticated")]
    [InlineData("api/connectiontest/secured", "OAuth2", "admin", null)]
    [InlineData("api/connectiontest/secured", "OAuth2", "wrong", "Connection Test Failed")]
    public async Task ConnectionTest_ReachesServiceNowHelloWithBasicOrOAuth2(string path, string method, string password, string error)
    {
        // A null errorMessage means success; a wrong password gives a different message for Basic
        // and for OAuth2.
        var response = await host.PostAsync(path, new
        {
            ServiceUrl = "http://127.0.0.1", ServiceNowUrl = "http://127.0.0.1", AuthenticationMethod = method,
            UserName = "admin", Password = password, ClientId = "bravatia", ClientSecret = "secret"
        });
        Assert.Equal(error, (string)response["errorMessage"]);
    }

    [Fact]
    public async Task ServiceNowConnector_ProxiesInsertAndTransform_RefreshingAnExpiredToken()
    {
        // OAuth2 is set so the connector fetches and caches a token before the insert.
        await host.SetServiceNowCredentials("OAuth2");
        var insert = await host.Client.PostAsync("api/servicenowconnector/insert?table_name=u_test&url=http://127.0.0.1",
            JsonContent.Create(new { records = new[] { new { u_name = "connector" } } }));
        Assert.Equal(HttpStatusCode.Created, insert.StatusCode);
        Assert.Contains(host.ServiceNow.Inserts, i => i.Table == "u_test" && (string)i.Body["records"][0]["u_name"] == "connector");

        // Clearing the issued tokens on the ServiceNow side makes the cached token unknown there.
        // An OK transform then shows the service obtained a new one; counting first keeps the
        // check independent of earlier tests.
        host.ServiceNow.AccessTokens.Clear();
        var transforms = host.ServiceNow.Transforms.Count;
        var transform = await host.Client.PostAsync("api/servicenowconnector/transform?url=http://127.0.0.1", null);
        Assert.Equal(HttpStatusCode.OK, transform.StatusCode);
        Assert.Equal(transforms + 1, host.ServiceNow.Transforms.Count);
    }

    /// <summary>
    /// The status text decides the error code: "Sync completed" gives no error and 0, "Error
    /// connecting DB" gives 5, "Sync failed" gives 6, and any other text gives 7.
    /// </summary>
    [Theory]
    [InlineData(9001, "Sync completed", false, 0)]
    [InlineData(9002, "Error connecting DB", true, 5)]
    [InlineData(9003, "Sync failed", true, 6)]
    [InlineData(9004, "unexpected", true, 7)]
    public async Task EtlStatus_IsReportedToTheServer(int syncId, string status, bool hasError, int errorCode)
    {
        var response = await host.Client.PostAsJsonAsync("api/etl/status", new { SyncId = syncId, SyncStatus = status });
        Assert.True(response.IsSuccessStatusCode);
        // Messages from earlier tests are still recorded, so the distinct SyncId is what makes
        // Single match exactly one.
        var sent = host.Server.Messages.Where(m => m.Type == "ServiceNowEtlInvoke").Select(m => JsonNode.Parse(m.Content))
            .Single(m => (int)m["SyncId"] == syncId);
        Assert.Equal((hasError, errorCode), ((bool)sent["HasError"], (int)sent["ErrorCode"]));
    }

    [Fact]
    public async Task SyncNow_RunsTheEtl_WhichFillsServiceNowAndReportsCompletion()
    {
        await host.SetServiceNowCredentials();
        var details = new { DbType = "MariaDB", Host = "127.0.0.1", Port = "3306", DbName = "bravatia", UserName = "bravatia", Password = "bravatia", SyncId = 4242 };
        Assert.False((bool)(await host.PostAsync("api/sync", details))["hasError"]);

        // The second request is sent only after the run is seen, so it must be refused with
        // ProcessAlreadyRunning.
        Assert.True(await ExtPlatformHost.Eventually(async () => (bool)(await host.GetAsync("api/sync/etlstatus"))["isRunning"]));
        var again = await host.PostAsync("api/sync", details);
        Assert.Equal("ProcessAlreadyRunning", (string)again["errorCode"]);

        await AssertSyncRan(4242);
        // The MariaDB details must have been written into kettle.properties before the ETL ran.
        Assert.Contains("MySQL_HOST=127.0.0.1", File.ReadAllLines(host.KettleProperties));
    }

    [Fact]
    public async Task Scheduler_SetsADailyCron_AndTheScheduledSyncJobGetsItsDetailsFromTheServer()
    {
        // Saving the schedule also writes ServiceNowInsertEndPoint into the settings file.
        Assert.False((bool)(await host.PostAsync("api/scheduler", new { EnableSync = true, SyncTime = "02:30" }))["hasError"]);
        var scheduled = await host.GetAsync("api/scheduler");
        Assert.Equal((true, "02:30"), ((bool)scheduled["enableSync"], (string)scheduled["syncTime"]));
        Assert.Contains("\"ServiceNowInsertEndPoint\"", File.ReadAllText(host.Settings));

        // The trigger is looked up by the same group and key names the service uses, so a new
        // scheduler can read the stored cron. "02:30" becomes "0 30 2 ? * *": second 0, minute 30,
        // hour 2, every day.
        var scheduler = await QuartzHelper.GetJobScheduler(JobBuilder.Create<SyncJob>().WithIdentity("SyncJob", "group1").Build());
        var trigger = (ICronTrigger)await scheduler.GetTrigger(new TriggerKey("SyncJobTrigger", "group1"));
        Assert.Equal("0 30 2 ? * *", trigger.CronExpressionString);

        await host.SetServiceNowCredentials();
        // Counting before the manual trigger lets the wait see the job's own request for details.
        var asked = host.Server.Messages.Count(m => m.Type == "GetServiceNowIntegrationDetails");
        await scheduler.TriggerJob(new JobKey("SyncJob", "group1"));
        Assert.True(await ExtPlatformHost.Eventually(() => host.Server.Messages.Count(m => m.Type == "GetServiceNowIntegrationDetails") > asked));
        // The sync id checked is the number of detail requests received so far, which the test
        // expects the server host to answer with.
        await AssertSyncRan(host.Server.Messages.Count(m => m.Type == "GetServiceNowIntegrationDetails"));
    }

    [Fact]
    public async Task SecurityConfigure_ValidatesAndSaves_ThenServerMessagesCarryAClientCredentialsToken()
    {
        // An Authority without the client fields is rejected with 400 and the validator's message.
        var bad = await host.Client.PutAsJsonAsync("api/security/configure", new { EnableSecurity = true, Authority = "http://127.0.0.1" });
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Contains("ClientId required", await bad.Content.ReadAsStringAsync());

        var good = await host.Client.PutAsJsonAsync("api/security/configure",
            new { EnableSecurity = true, Authority = "http://127.0.0.1:1", ClientId = "svc", ClientSecret = "s", ClientScope = "bravatia-api" });
        Assert.Equal(HttpStatusCode.NoContent, good.StatusCode);
        var auth = JsonNode.Parse(File.ReadAllText(host.Settings))["Auth"];
        // ClientScope is saved as AuthScope, and the client name is set to "JalderenAuthClient".
        Assert.Equal(("svc", "bravatia-api", "JalderenAuthClient"), ((string)auth["ClientId"], (string)auth["AuthScope"], (string)auth["AuthClientName"]));

        await host.Client.PostAsJsonAsync("api/etl/status", new { SyncId = 9100, SyncStatus = "Sync completed" });
        // Security is switched off again so later tests in the shared host send messages without a
        // token; the message for SyncId 9100 was recorded while it was on.
        await host.Client.PutAsJsonAsync("api/security/configure", new { EnableSecurity = false });
        Assert.Contains(host.Server.Messages, m => m.Bearer && m.Content.Contains("\"SyncId\":9100"));
    }

    [Fact]
    public async Task KeepAliveJob_TellsTheServerWhereTheServiceListens()
    {
        // The one-second keep-alive interval makes this message appear quickly; its content must
        // equal the URL the service listens on.
        Assert.True(await ExtPlatformHost.Eventually(() =>
            host.Server.Messages.Any(m => m.Type == "ExternalPlatformKeepAlive" && m.Content == host.ServiceUrl)));
    }

    /// <summary>
    /// Waits for the completion message for this sync id, with "Message" before "SyncId" in the
    /// JSON. It then checks that a ServiceNow insert carries the same u_sync_id and that the run is
    /// no longer reported.
    /// </summary>
    private async Task AssertSyncRan(int syncId)
    {
        Assert.True(await ExtPlatformHost.Eventually(() => host.Server.Messages.Any(m =>
            m.Type == "ServiceNowEtlInvoke" && m.Content.Contains("\"Message\":\"Sync completed\",\"SyncId\":" + syncId))));
        Assert.Contains(host.ServiceNow.Inserts, i => (int?)i.Body["records"][0]["u_sync_id"] == syncId);
        Assert.True(await ExtPlatformHost.Eventually(async () => !(bool)(await host.GetAsync("api/sync/etlstatus"))["isRunning"]));
    }
}
