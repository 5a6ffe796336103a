/*
 * Provides one authorized, versioned endpoint. It asks the logs manager for the minimum log level
 * of the agent on a given host, on behalf of the user named in the request header.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using Asp.Versioning;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.EUS.Controllers
{
    [ApiVersion("1.0")]
    [Authorize]
    [Route("api/v{v:apiVersion}/logs")]
    public class LogsController : BaseController
    {
        private readonly ILogger _logger;
        private readonly ILogsManager _logsManager;

        public LogsController(ILogger logger, ILogsManager logsManager)
        {
            _logger = logger;
            _logsManager = logsManager;
        }

        /// <summary>
        /// hostName has no source attribute, so default binding reads it from route values or the
        /// query string, while username must come from a header. The service takes the two in the
        /// opposite order, username first.
        /// </summary>
        [HttpGet]
        [Produces("application/json")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetAgentMinimumLogLevel([Required] string hostName, [Required, FromHeader] string username)
        {
            _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get Agent minimum log level", username, hostName);

            ServiceResult<string> serviceResult = await _logsManager.GetAgentMinimumLogLevel(username, hostName);

            return GetActionResult(serviceResult);
        }
    }
}
