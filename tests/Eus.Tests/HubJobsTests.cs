/*
 * Exercises the SignalR hubs of the on-premises EUS with test clients acting as an agent, the
 * personal dashboard, the log window and a notification socket. Agent connects to AgentsHub,
 * attaches a Recorder and registers with SetAgentDetails; tests then call REST endpoints or hub
 * methods and await the matching message on the other side. Each test uses its own user and host,
 * because the hubs keep state per host and per user across tests in the shared instance. Subscribe
 * builds a browser-style web-push subscription with a fresh key.
 */
using System.Net;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Notifications;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using Serilog.Events;
using Xunit;
using static Eus.Tests.EusFixture;

namespace Eus.Tests;

/// <summary>What agents, the personal dashboard and the log window exchange through the hubs of EUS on premises.</summary>
[Collection("eus")]
public class HubJobsTests(EusFixture eus)
{
    /// <summary>
    /// Names ending in "()" are messages without arguments and are recorded under the name without
    /// the brackets.
    /// </summary>
    internal static readonly string[] AgentMessages = ["SetActiveProject", "ResumeProcess", "ShowDocument", "SaveArcGisLevel", "GetReleasedProcessScreenshot",
        "ChangeAgentMinimumLogLevel", "UpdateReleasedProcesses", "SendLogs()", "RestartAgent()", "OpenAgentLogFilesLocation()"];

    internal static async Task<(HubConnection, Recorder)> Agent(string eusUrl, string user, string host, string customer)
    {
        var agent = await Hub(eusUrl + "/AgentsHub");
        // The Recorder is attached before SetAgentDetails so replies sent during registration are
        // not missed.
        var recorder = new Recorder(agent, AgentMessages);
        await agent.InvokeAsync("SetAgentDetails", new AgentInfo(host, "10.0.0.5", user, "1", "1.0", "0", customer) { LogsPath = "/var/log/agent", MinimumLogEventLevel = "Information" });
        return (agent, recorder);
    }

    /// <summary>
    /// DocumentPath holds two paths separated by a comma; ShowDocument with documentPathId 1 must
    /// give "/docs/b.aprx", the second one.
    /// </summary>
    private static ReleasedProcess Released(ReleaseType type = ReleaseType.Suspend) => new()
    {
        ProcessGuid = Guid.NewGuid().ToString(), ProcessId = 42, ProcessName = "ArcGISPro", ReleaseType = type, IsResumable = true,
        DocumentPath = "/docs/a.aprx, /docs/b.aprx", ReleaseDateTime = DateTime.Now
    };

    /// <summary>
    /// Posts url-encoded fields to the on-premises instance as the default user.
    /// </summary>
    private Task<HttpResponseMessage> Form(string path, params (string, string)[] fields) =>
        eus.Send(HttpMethod.Post, OnPrem + path, content: new FormUrlEncodedContent(fields.ToDictionary(f => f.Item1, f => f.Item2)));

    [Fact]
    public async Task AgentJobs()
    {
        var (agent, received) = await Agent(OnPrem, "alice", "ws-alice", "on-premise");
        await using var _ = agent;
        var process = Released();
        var cleared = Released(ReleaseType.Closed);
        // One process arrives through ProcessReleased and the other, of type Closed, through
        // UpdateReleasedProcesses.
        await agent.InvokeAsync("ProcessReleased", process);
        await agent.InvokeAsync("UpdateReleasedProcesses", new List<ReleasedProcess> { cleared });

        // Registering again with the same host acts as a reconnect, and EUS answers with both
        // stored processes, hence a count of 2.
        await agent.InvokeAsync("SetAgentDetails", new AgentInfo("ws-alice", "10.0.0.5", "alice", "1", "1.0", "0", "on-premise") { MinimumLogEventLevel = "Information" }); // reconnected agent gets its processes back
        Assert.Equal(2, (await received.Next("UpdateReleasedProcesses")).Count());
        var list = await (await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/process/releasedProcesses")).Content.ReadAsStringAsync();
        Assert.Contains(process.ProcessGuid, list);
        Assert.Contains(cleared.ProcessGuid, list);

        // The REST resume must reach the agent as ResumeProcess carrying the same ProcessGuid.
        Assert.Equal(HttpStatusCode.OK, (await Form("/api/v1/process/resumeProcess", ("processGuid", process.ProcessGuid))).StatusCode);
        Assert.Equal(process.ProcessGuid, (string)(await received.Next("ResumeProcess"))["ProcessGuid"]);
        await Form("/api/v1/process/showDocument", ("processGuid", process.ProcessGuid), ("documentPathId", "1"));
        Assert.Equal("/docs/b.aprx", (string)(await received.Next("ShowDocument"))["DocumentPath"]);

        // clearProcesses takes a JSON array of GUIDs and removes the closed one; ProcessResumed
        // removes the other, so the list ends without either.
        await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/process/clearProcesses", content: RestJobsTests.Json($"[\"{cleared.ProcessGuid}\"]"));
        await agent.InvokeAsync("ProcessResumed", process.ProcessGuid);
        list = await (await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/process/releasedProcesses")).Content.ReadAsStringAsync();
        Assert.DoesNotContain(process.ProcessGuid, list);
        Assert.DoesNotContain(cleared.ProcessGuid, list);

        // The project id from the query reaches the agent as a plain integer; PopulateProjectsUI
        // stores it, and the GET shows it in camelCase.
        await eus.Send(HttpMethod.Put, OnPrem + "/api/v1/Projects?projectId=11");
        Assert.Equal(11, (int)await received.Next("SetActiveProject"));
        await agent.InvokeAsync("PopulateProjectsUI", new ActiveProjectModel { ActiveProjectId = 11 });
        Assert.Contains("\"activeProjectId\":11", await (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/Projects")).Content.ReadAsStringAsync());

        await Form("/api/v1/arcGis/SetArcGisLevel", ("FeatureName", "desktopBasicP"), ("LocationType", "SystemEnvironmentVariable"), ("IsProSelected", "true"));
        Assert.Equal("desktopBasicP", (string)(await received.Next("SaveArcGisLevel"))["FeatureName"]);
        // Log settings are looked up by host name; "Information" comes from the level given at
        // registration.
        Assert.Contains("Information", await (await eus.Send(HttpMethod.Get, OnPrem + "/api/v1/logs?hostName=ws-alice")).Content.ReadAsStringAsync());
        // One connected agent is expected: agents from other tests are disposed by their await
        // using, and tests in the collection run one at a time.
        Assert.Contains("Connected Agents: 1", await eus.Http.GetStringAsync(OnPrem + "/Info"));
    }

    [Fact]
    public async Task DashboardActionsAndLogWindowReachTheAgent()
    {
        var (agent, toAgent) = await Agent(OnPrem, "carol", "ws-carol", "on-premise");
        await using var _ = agent;
        var process = Released();
        await agent.InvokeAsync("ProcessReleased", process);

        // The dashboard names its user once, and each action then names the target host and the
        // user.
        await using var dashboard = await Hub(OnPrem + "/PersonalDashboardAgentActionsHub");
        var toDashboard = new Recorder(dashboard, "DisplayReleasedProcessScreenshot", "DisplayInformationThatTheReleasedProcessScreenshotWasNotFound");
        await dashboard.InvokeAsync("SetClientInformation", new PersonalDashboardAgentActionsClientInfo { Username = "carol" });
        await dashboard.InvokeAsync("RestartTheAgent", "ws-carol", "carol");
        // RestartAgent is sent without arguments, so the Recorder gives a null value; arriving is
        // enough.
        await toAgent.Next("RestartAgent");
        await dashboard.InvokeAsync("ChangeAgentMinimumLogLevel", "ws-carol", LogEventLevel.Debug, "carol");
        // The log level reaches the agent as its integer value.
        Assert.Equal((int)LogEventLevel.Debug, (int)await toAgent.Next("ChangeAgentMinimumLogLevel"));
        await dashboard.InvokeAsync("OpenAgentLogFilesLocation", "ws-carol", "carol");
        await toAgent.Next("OpenAgentLogFilesLocation");
        await dashboard.InvokeAsync("GetReleasedProcessScreenshot", process.ProcessGuid);
        Assert.Equal(process.ProcessGuid, (string)await toAgent.Next("GetReleasedProcessScreenshot"));
        // The screenshot bytes go from the agent to the dashboard; the dashboard's copy has the
        // camelCase key processGuid.
        await agent.InvokeAsync("DisplayReleasedProcessScreenshot", new ReleasedProcessScreenshot(process.ProcessGuid, [1, 2, 3]));
        Assert.Equal(process.ProcessGuid, (string)(await toDashboard.Next("DisplayReleasedProcessScreenshot"))["processGuid"]);
        await agent.InvokeAsync("DisplayInformationThatTheReleasedProcessScreenshotWasNotFound", process.ProcessGuid);
        await toDashboard.Next("DisplayInformationThatTheReleasedProcessScreenshotWasNotFound");

        await using var logWindow = await Hub(OnPrem + "/LogWindowHub");
        var toLogWindow = new Recorder(logWindow, "UpdateConnectedAgents", "ShowLog");
        // Connecting the log window must both list the connected host to it and ask that agent for
        // its logs with SendLogs.
        await logWindow.InvokeAsync("OnConnected", new LogWindowClientInfo { Username = "carol" });
        Assert.Contains("ws-carol", (await toLogWindow.Next("UpdateConnectedAgents")).ToString());
        await toAgent.Next("SendLogs");
        await agent.InvokeAsync("ShowLog", "agent log line");
        // A line the agent sends with ShowLog reaches the log window under the key "log".
        Assert.Equal("agent log line", (string)(await toLogWindow.Next("ShowLog"))["log"]);
    }

    [Fact]
    public async Task NotificationsGoByWebPushOrSocket()
    {
        // A unique path on the push endpoint keeps this run's pushes apart; a GET on it returns
        // the pushes received there as a JSON array.
        var endpoint = PushEndpoint + Guid.NewGuid().ToString("N");
        Assert.Equal(HttpStatusCode.NoContent, (await Subscribe(eus, OnPrem, "dave", endpoint)).StatusCode);
        Assert.Equal("true", await eus.Http.GetStringAsync(OnPrem + "/api/v1/PushNotification/user-subscribed?userName=dave&browserType=Chrome"));

        var (agent, _) = await Agent(OnPrem, "dave", "ws-dave", "on-premise");
        await using var __ = agent;
        // A freed licence from the subscribed user's agent must lead to one web push to that
        // user's endpoint.
        await agent.InvokeAsync("FreedLicense", new List<FreedLicense> { new() { LicenseName = "desktopBasicP", Vendor = "ARCGIS", AvailableTimeUtc = DateTime.UtcNow } });
        JArray pushes = [];
        // Polls up to 40 times, with the 250 ms delay in the loop's step, so about 10 s at most.
        for (var i = 0; i < 40 && pushes.Count == 0; i++, await Task.Delay(250))
            pushes = JArray.Parse(await eus.Http.GetStringAsync(endpoint));
        // The push carries a VAPID authorization header and aes128gcm content encoding, so it was
        // signed and encrypted before sending.
        Assert.StartsWith("vapid t=", (string)pushes.Single()["authorization"]);
        Assert.Equal("aes128gcm", (string)pushes.Single()["contentEncoding"]);

        // Removing the subscription turns user-subscribed back to false.
        await eus.Send(HttpMethod.Delete, OnPrem + "/api/v1/PushNotification/subscription", content: RestJobsTests.Json("{\"username\":\"dave\"}"));
        Assert.Equal("false", await eus.Http.GetStringAsync(OnPrem + "/api/v1/PushNotification/user-subscribed?userName=dave&browserType=Chrome"));

        // the user without a push subscription gets the licence-release request on the socket; a repeated request is throttled
        await using var socket = await Hub(OnPrem + "/pushNotificationsHub");
        var toSocket = new Recorder(socket, "SendNotification");
        // This second user is subscribed only through the socket, so the licence-release request
        // has to come by SendNotification.
        await socket.InvokeAsync("OnSubscribe", new SocketNotificationClientInfo { Username = "bob" });
        Assert.True(await socket.InvokeAsync<bool>("IsSubscribed", "bob"));
        // The body is kept so the same request can be sent again below.
        var request = RestJobsTests.Json("{\"featureName\":\"desktopAdvP\",\"productName\":\"ArcGIS Pro\",\"usernameToReleaseLicense\":\"bob\",\"requestorUsername\":\"alice\"}");
        Assert.Equal(HttpStatusCode.NoContent, (await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/Dashboard/requestLicenseRelease", content: request)).StatusCode);
        Assert.Equal("bob", (string)(await toSocket.Next("SendNotification"))["username"]);
        var (bobsAgent, _) = await Agent(OnPrem, "bob", "ws-bob", "on-premise");
        await using var ___ = bobsAgent;
        // Messages from that user's agent also reach the socket as notifications; messageType and
        // body show which one arrived.
        await bobsAgent.InvokeAsync("InvokeProjectsUI");
        Assert.Equal("InvokeProjectsUI", (string)(await toSocket.Next("SendNotification"))["notification"]["messageType"]);
        await bobsAgent.InvokeAsync("AppManagerForbiddenToRun", new ForbiddenToRunModel { ProcessName = "game.exe", CheckOutMessage = "not allowed" });
        Assert.Contains("game.exe", (string)(await toSocket.Next("SendNotification"))["notification"]["body"]);
        // The same request is sent again in a new content object and must be refused as made
        // recently.
        var again = await eus.Send(HttpMethod.Post, OnPrem + "/api/v1/Dashboard/requestLicenseRelease", content: RestJobsTests.Json(await request.ReadAsStringAsync()));
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
        Assert.Contains("recently", await again.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Builds a subscription as a browser would: a new P-256 key whose public point is encoded
    /// uncompressed (0x04, then X, then Y), and a 16-byte auth secret from a GUID, both in
    /// base64url without padding.
    /// </summary>
    internal static Task<HttpResponseMessage> Subscribe(EusFixture eus, string eusUrl, string user, string endpoint, string token = null)
    {
        using var key = System.Security.Cryptography.ECDiffieHellman.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
        var p = key.ExportParameters(false).Q;
        string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var body = $"{{\"subscription\":{{\"endpoint\":\"{endpoint}\",\"keys\":{{\"p256dh\":\"{B64([4, .. p.X, .. p.Y])}\",\"auth\":\"{B64(Guid.NewGuid().ToByteArray())}\"}}}},\"browserType\":\"Chrome\",\"username\":\"{user}\"}}";
        return eus.Send(HttpMethod.Post, eusUrl + "/api/v1/PushNotification/subscribe", user, RestJobsTests.Json(body), token);
    }
}
