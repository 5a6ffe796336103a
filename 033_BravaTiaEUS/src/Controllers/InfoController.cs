/*
 * Serves an anonymous plain-text status page. It reports the service name, the version from
 * ApiUtilities.EusVersion, and how many agents the hub connection manager counts as local clients.
 * The single action logs who called it, reads that count and returns three lines of text.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;
using BravaTia.EUS.Utils;
using BravaTia.Shared.DI;

namespace BravaTia.EUS.Controllers
{
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{v:apiVersion}/Info")]
    [AllowAnonymous]
    public class InfoController : ControllerBase
    {
        private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;
        private ILogger Logger { get; }

        public InfoController(ILogger logger, IAgentsHubConnectionManager agentsHubConnectionManager)
        {
            Logger = logger;
            _agentsHubConnectionManager = agentsHubConnectionManager;
        }

        /// <summary>
        /// The leading slash makes the route absolute, so it is served at /Info and not under the
        /// versioned api prefix.
        /// </summary>
        [HttpGet]
        [Route("/[controller]")]
        [Produces("application/json", "text/plain")]
        public async Task<IActionResult> Info()
        {
            // The null-conditional chain leaves source null when there is no context or remote
            // address, and it then shows as empty in the log line.
            var source = HttpContext?.Connection?.RemoteIpAddress?.ToString();
            var actionName = ControllerContext.RouteData.Values["action"].ToString();
            var controllerName = ControllerContext.RouteData.Values["controller"].ToString();

            Logger.Info(Shared.DIDependencies.Logging.FunctionalPart.AdministrationApp, $"{source} initiated {controllerName}/{actionName}");

            // Only clients counted locally by the connection manager are reported as connected
            // agents.
            var countAgents = _agentsHubConnectionManager.GetTotalLocalClientsCount();

            var response = $"BravaTia End-User Services" +
                $"{Environment.NewLine}Version: {ApiUtilities.EusVersion}" +
                $"{Environment.NewLine}Connected Agents: {countAgents}";

            return Content(response);
        }
    }
}
