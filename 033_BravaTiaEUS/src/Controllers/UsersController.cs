/*
 * Serves one authenticated version 1.0 endpoint, users/lookup. It logs the request, awaits
 * IUserService.GetUsersLookup with no arguments, and hands the result to the inherited
 * GetActionResult to build the response.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;
using static Microsoft.AspNetCore.Http.StatusCodes;

namespace BravaTia.EUS.Controllers
{
    [ApiVersion("1.0")]
    [Route("api/v{v:apiVersion}/users")]
    [Authorize]
    public class UsersController : BaseController
    {
        private readonly IUserService _userService;
        private readonly ILogger _logger;

        public UsersController(IUserService userService, ILogger logger)
        {
            _userService = userService;
            _logger = logger;
        }

        /// <summary>
        /// No username is read here, and the lookup is declared to answer 200 with a LookupResponse
        /// or 500 with a string message.
        /// </summary>
        [HttpGet("lookup")]
        [ProducesResponseType(typeof(LookupResponse), Status200OK)]
        [ProducesResponseType(typeof(string), Status500InternalServerError)]
        public async Task<IActionResult> GetUsersLookup()
        {
            _logger.Info(DIDependencies.Logging.FunctionalPart.General, "RECEIVED: Get users lookup");
            var result = await _userService.GetUsersLookup();
            return GetActionResult(result);
        }
    }
}
