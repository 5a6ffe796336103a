/*
 * Maps a service-layer ServiceResult onto an HTTP response, so every controller derived from this
 * class reports successes and failures the same way.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.Domain;
using System.Net;

namespace BravaTia.EUS.Controllers
{
	[ApiController]
	public class BaseController : ControllerBase
	{
		protected IActionResult GetActionResult<T>(ServiceResult<T> serviceResult)
		{
			if (!serviceResult.Success)
        		return StatusCode((int)serviceResult.HttpStatus, serviceResult.ErrorsToString());

			// A successful 204 sends an empty body even when Data is set; any other success
			// status, such as 200, sends Data as the body.
			return serviceResult.HttpStatus switch
			{
				HttpStatusCode.NoContent => NoContent(),
				_ => StatusCode((int)serviceResult.HttpStatus, serviceResult.Data),
			};
		}
	}
}
