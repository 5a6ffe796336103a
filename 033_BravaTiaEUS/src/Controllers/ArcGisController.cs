/*
 * Exposes three ArcGIS endpoints under the versioned arcGis route: a server availability check, a
 * server-name listing, and assignment of features to a location type. Each action logs the
 * request, passes its form or header input unchanged to IArcGisManager, and turns the returned
 * ServiceResult into a response through BaseController.GetActionResult. Status codes and error
 * bodies are therefore chosen by the manager, never by this controller.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace BravaTia.EUS.Controllers
{
	/// <summary>
	/// The class-level [Authorize] below covers every action here, so none of the three endpoints
	/// accepts an unauthenticated caller.
	/// </summary>
	[Route("api/v{v:apiVersion}/arcGis")]
	[ApiVersion("1.0")]
	[Authorize]
	public class ArcGisController : BaseController
	{
		private readonly IArcGisManager _arcGisManager;
		private readonly ILogger _logger;

		public ArcGisController(IArcGisManager arcGisManager, ILogger logger)
		{
			_arcGisManager = arcGisManager;
			_logger = logger;
		}

		/// <summary>
		/// [BravaTia.EUS]
		///Test ArcGis url and return the features and feature types availability.
		/// </summary>
		[HttpPost("arcGis-availability")]
		[ProducesResponseType(typeof(ArcGisFeatureAvailabilityResponse), (int)HttpStatusCode.OK)]
		[ProducesResponseType(typeof(string), (int)HttpStatusCode.InternalServerError)]
		[Produces("application/json")]
		public async Task<IActionResult> GetArcGisFeaturesAvailabilityAsync([FromForm][Required] bool isProSelected, [FromForm][Required] string server)
		{
			_logger.Info(FunctionalPart.Configuration, "RECEIVED: Get Feature availability by ProductType", server);
			// [ApiController], inherited from BaseController, rejects a request whose required
			// server field is missing with a 400 before this manager call runs.
			var result = await _arcGisManager.GetArcGisFeaturesAvailabilityAsync(isProSelected, server);
			return GetActionResult(result);
		}

		/// <summary>
		/// [BravaTia.EUS]
		/// Get server names from get settings file.
		/// </summary>
		[HttpGet("arcGis-servers")]
		[ProducesResponseType(typeof(ArcGisServerResponse), (int)HttpStatusCode.OK)]
		[ProducesResponseType(typeof(string), (int)HttpStatusCode.InternalServerError)]
		[Produces("application/json")]
		public async Task<IActionResult> GetArcGisServerNameAsync()
		{
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: Get ArcGis Server Names");

            var result = await _arcGisManager.GetArcGisServerNameAsync();
			return GetActionResult(result);
		}

		/// <summary>
		/// [BravaTia.EUS]
		///Associates the selected ArcGIS feature(s) with the specified BravaTia location type, persisting both the file-based settings and the corresponding database record.
		/// </summary>
		[HttpPost("SetArcGisLevel")]
		[ProducesResponseType(typeof(ArcGisItems), (int)HttpStatusCode.OK)]
		[ProducesResponseType(typeof(string), (int)HttpStatusCode.InternalServerError)]
		[Produces("application/json")]
		public async Task<IActionResult> SetArcGisLevel([FromForm][Required] ArcGisItems arcGisItems, [FromHeader][Required] string username)
		{
            // Logs only the feature name, location type and pro flag; the username from the header
            // is passed to the manager but never logged.
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: Set ArcGis feature to location type", 
				arcGisItems.FeatureName, arcGisItems.LocationType, arcGisItems.IsProSelected);

            // The whole ArcGisItems object is bound from form fields and sent, with the header
            // username, to the manager in a single call.
            var result = await _arcGisManager.SetArcGisLevelAsync(arcGisItems, username);
			return GetActionResult(result);
		}
	}
}
