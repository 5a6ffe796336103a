/*
 * Tests EUS in cloud mode, where instances share Redis, and on premises with security on, covering
 * admin-only settings and the fallback from push to socket notifications. Each web test starts the
 * mode it needs on the shared fixture, then drives it over HTTP or SignalR and waits on recorders
 * for the calls that reach the agent or UI client.
 */
using System.Net;
using BravaTia.EUS.Orchestration.Services.Redis;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using static Eus.Tests.EusFixture;

namespace Eus.Tests;

/// <summary>
/// Cloud mode (two instances sharing Redis, tokens checked against the identity stand-in) and on premises
/// with security on (EUS takes its own token; settings are for administrators).
/// </summary>
[Collection("eus")]
public class CloudAndSecurityTests(EusFixture eus)
{
    [Fact]
    public async Task CloudInstancesRelayThroughRedis()
    {
        await eus.StartCloud();
        var token = await eus.Token("acme");
        // Without a token instance B answers 401; with one, the sslConfig route answers 404 in
        // cloud mode while the general config reports isCloud true.
        Assert.Equal(HttpStatusCode.Unauthorized, (await eus.Send(HttpMethod.Get, CloudB + "/api/v1/Projects")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await eus.Send(HttpMethod.Get, CloudB + "/api/v1/config/sslConfig", token: token)).StatusCode);
        Assert.Contains("\"isCloud\":true", await (await eus.Send(HttpMethod.Get, CloudB + "/api/v1/config", token: token)).Content.ReadAsStringAsync());

        // the agent is on instance A; the dashboard asks instance B, which passes the action on through Redis
        var (agent, toAgent) = await HubJobsTests.Agent(CloudA, "erin", "ws-erin", "acme");
        await using var _ = agent;
        await Task.Delay(500);
        Assert.Equal(HttpStatusCode.OK, (await eus.Send(HttpMethod.Put, CloudB + "/api/v1/Projects?projectId=10", "erin", token: token)).StatusCode);
        // The project id from the PUT query, 10, must come back as the argument of the agent's
        // SetActiveProject call.
        Assert.Equal(10, (int)await toAgent.Next("SetActiveProject"));

        await using var dashboard = await Hub(CloudB + "/PersonalDashboardAgentActionsHub", token);
        await dashboard.InvokeAsync("SetClientInformation", new BravaTia.Shared.Models.PersonalDashboardAgentActionsClientInfo { Username = "erin" });
        // The restart is asked of B but must reach the agent connected to A.
        await dashboard.InvokeAsync("RestartTheAgent", "ws-erin", "erin");
        await toAgent.Next("RestartAgent");
    }

    [Fact]
    public void ARedisPoolSlotRefusedAfterFiveReconnectsReconnectsOnALaterError()
    {
        // Seven calls for the same slot, 19: the first five are allowed, the sixth is refused and
        // the seventh is allowed again.
        var answers = Enumerable.Range(0, 7).Select(_ => RedisConnectionFactory.CanReconnect(19)).ToArray();
        Assert.Equal(new[] { true, true, true, true, true, false, true }, answers);
    }

    [Theory]
    [InlineData("GET", "sslConfig", "alice", HttpStatusCode.OK)]
    [InlineData("GET", "sslConfig", "bob", HttpStatusCode.Forbidden)]
    [InlineData("PUT", "securityConfig", "alice", HttpStatusCode.OK)]
    [InlineData("PUT", "securityConfig", "bob", HttpStatusCode.Forbidden)]
    public async Task SettingsAreForAdministrators(string method, string path, string user, HttpStatusCode expected)
    {
        await eus.StartSecured();
        // Only PUT carries a body; alice gets 200 and bob 403 on both routes.
        var content = method == "PUT" ? RestJobsTests.Json("{\"usePkceFlow\":false}") : null;
        Assert.Equal(expected, (await eus.Send(new HttpMethod(method), Secured + "/api/v1/config/" + path, user, content)).StatusCode);
    }

    [Fact]
    public async Task RepeatedPushFailuresSwitchClientsToSocketNotifications()
    {
        await eus.StartSecured();
        await eus.Http.GetStringAsync(Secured + "/api/v1/users/lookup"); // EUS takes its token and customer from the identity stand-in
        // frank's push address points at a port nothing listens on, so every push to him fails.
        await HubJobsTests.Subscribe(eus, Secured, "frank", "http://127.0.0.1:5699/push/unreachable");
        await using var socket = await Hub(Secured + "/pushNotificationsHub"); // a web UI that receives by push: connected, not subscribed
        var toSocket = new Recorder(socket, "SwitchToSocketNotifications()");

        var (agent, _) = await HubJobsTests.Agent(Secured, "frank", "ws-frank", "default-customer");
        await using var __ = agent;
        // Thirty freed licenses cause repeated push attempts to that dead address, which should
        // make the server tell the connected socket to switch.
        await agent.InvokeAsync("FreedLicense", Enumerable.Range(0, 30).Select(i => new BravaTia.Shared.Models.FreedLicense { LicenseName = "f" + i, Vendor = "ARCGIS" }).ToList());
        await toSocket.Next("SwitchToSocketNotifications");
    }
}
