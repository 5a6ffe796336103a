/*
 * Exposes authorized, versioned POST endpoints for a user's released processes: listing them,
 * showing a document of one, resuming one and clearing several. Each action logs a RECEIVED
 * message, passes the identifiers it was given to IProcessesService, and turns the ServiceResult
 * into the response through GetActionResult. Processes are identified by GUID strings sent in the
 * form or the body, and the controller keeps no state between calls.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using Asp.Versioning;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;

namespace BravaTia.EUS.Controllers
{
    [ApiVersion("1.0")]
    [Authorize]
    [Route("api/v{v:apiVersion}/process")]
    public class ProcessesController : BaseController
    {
        private readonly IProcessesService _processesService;
        private readonly ILogger _logger;

        public ProcessesController(IProcessesService processesService, ILogger logger)
        {
            _processesService = processesService;
            _logger = logger;
        }

        /// <summary>
        /// Lists released processes for the user named in the username header.
        /// </summary>
        [HttpPost("releasedProcesses")]
        [Produces("application/json")]
        [ProducesResponseType(typeof(List<ReleasedProcessModel>), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetReleasedProcesses(
            [Required, FromHeader] string username)
        {
            _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get released processes", username);
            // This service call is not awaited, and its return value goes straight to
            // GetActionResult.
            var serviceResult = _processesService.GetReleasedProcesses(username);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Both values come from form fields: processGuid picks the process and documentPathId
        /// selects which of its document paths to show. Success is declared as 204 with no body.
        /// </summary>
        [HttpPost("showDocument")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(string), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ShowDocument(
            [Required, FromForm] string processGuid, [Required, FromForm] int documentPathId)
        {
            _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Open folder", processGuid);

            ServiceResult<string> serviceResult = await _processesService.ShowDocument(processGuid, documentPathId);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// A single GUID from the form identifies the process to resume.
        /// </summary>
        [HttpPost("resumeProcess")]
        [Produces("application/json")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ResumeProcess([Required, FromForm] string processGuid)
        {
            _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Resume process", processGuid);
            ServiceResult<string> serviceResult = await _processesService.ResumeProcess(processGuid);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// The GUID list is read from a JSON array body, for example two ids give a list of two
        /// strings.
        /// </summary>
        [HttpPost("clearProcesses")]
        [Produces("application/json")]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ClearProcesses([Required, FromBody] List<string> processGuids)
        {
            // Only the number of ids is logged, not the ids themselves.
            _logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Clear processes", processGuids.Count);

            ServiceResult<string> serviceResult = await _processesService.ClearProcesses(processGuids);

            return GetActionResult(serviceResult);
        }
    }
}
