/*
 * Serves the /error route that the exception-handling middleware re-executes after an unhandled
 * exception, turning that exception into a 400 response whose BaseResponse carries only the
 * exception message.
 */
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using System.Diagnostics.CodeAnalysis;
using BravaTia.CloudBrokerAgent.Helpers.Models;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler
{
    [ExcludeFromCodeCoverage]
    [ApiController]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ErrorController : ControllerBase
    {
        [Route("/error")]
        public IActionResult HandleErrorDevelopment()
        {
            var exceptionHandlerFeature = HttpContext.Features.Get<IExceptionHandlerFeature>()!;
            var problemDetails = new BaseResponse
            {
                ErrorMessage = exceptionHandlerFeature.Error.Message
            };

            // Every unhandled exception reaches the client as 400, whatever its type.
            return BadRequest(problemDetails);
        }
    }
}
