/*
 * Exposes authenticated version 1.0 endpoints for a user's projects: usage over a time frame,
 * choosing the active project, creating a project, listing projects and reading project settings.
 * Every action follows the same path. It logs the request with its arguments, awaits one call on
 * the injected IProjectManager, and hands the result to GetActionResult, inherited from
 * BaseController, to build the response. Beyond its two injected dependencies the controller holds
 * no state, so the actions can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace BravaTia.EUS.Controllers
{
    /// <summary>
    /// The {v:apiVersion} route segment is matched against the ApiVersion attribute, so these
    /// actions answer under paths such as api/v1.0/Projects.
    /// </summary>
    [ApiVersion("1.0")]
    [Route("api/v{v:apiVersion}/Projects")]
    [Authorize]
    public class ProjectsController : BaseController
    {
        private readonly IProjectManager _projectManager;
        private readonly ILogger _logger;

        public ProjectsController(IProjectManager projectManager, ILogger logger)
        {
            _projectManager = projectManager;
            _logger = logger;
        }

        /// <summary>
        /// Whose projects are read is taken from a username request header, not from the
        /// authenticated principal; the time frame comes from the query string.
        /// </summary>
        [HttpGet("all-projects-usage")]
        [ProducesResponseType(typeof(List<ProjectUsage>), Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), Status400BadRequest)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        public async Task<IActionResult> GetAllProjectsUsageForUser([FromHeader, Required] string username, [FromQuery, Required] TimeFrame timeFrame)
        {
            // Enum.GetName turns the bound TimeFrame into its constant name for the log; a numeric
            // value with no matching constant is logged as null.
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: GetAllProjectsUsageForUser", username, Enum.GetName(typeof(TimeFrame), timeFrame));
            var result = await _projectManager.GetAllProjectsUsageForUserAsync(username, timeFrame);
            return GetActionResult(result);
        }

        [HttpPut]
        [ProducesResponseType(typeof(string), Status200OK)]
        [ProducesResponseType(typeof(string), Status404NotFound)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> SetProject([FromQuery, Required] int projectId, [FromHeader, Required] string username)
        {
            // Only projectId is logged here, even though username is also passed to the manager.
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: Set active Project", projectId);
            var result = await _projectManager.SetActiveProject(projectId, username);
            return GetActionResult(result);
        }

        /// <summary>
        /// Declared to answer 200 with an int, taking the project name from the query string and
        /// the owner from the username header.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(typeof(int), Status200OK)]
        [ProducesResponseType(typeof(string), Status404NotFound)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> CreateProject([FromQuery, Required] string projectName, [FromHeader, Required] string username)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: Create new Project", projectName, username);
            var result = await _projectManager.CreateProject(projectName, username);
            return GetActionResult(result);
        }

        [HttpGet]
        [ProducesResponseType(typeof(ProjectsResponse), Status200OK)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetProjects([FromHeader, Required] string username)
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: Get projects", username);
            var result = await _projectManager.GetProjects(username);
            return GetActionResult(result);
        }

        [HttpGet("settings")]
        [ProducesResponseType(typeof(ProjectsSettings), Status200OK)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        [Produces("application/json")]
        public async Task<IActionResult> GetSettings()
        {
            // Unlike the other actions, this one reads no username, and the manager call takes no
            // arguments.
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: Get settings");
            var result = await _projectManager.GetSettings();
            return GetActionResult(result);
        }
    }
}
