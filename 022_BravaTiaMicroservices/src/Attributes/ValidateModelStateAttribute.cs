/*
 * Runs before a controller action. If model binding or validation recorded any error, it stops the
 * action and returns a 400 response with a BaseResponse that carries every error message.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using BravaTia.Microservices.Responses;
using System.Linq;
using System.Net;

namespace BravaTia.Microservices.Attributes
{
    public class ValidateModelStateAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.ModelState.IsValid)
                return;

            var resultErrors = context.ModelState.Values
                .Where(v => v.Errors.Count > 0)
                .SelectMany(v => v.Errors)
                .Select(v => v.ErrorMessage)
                .ToList();

            // Setting Result stops the action from running. The messages are joined with single
            // spaces, so "Name is required" and "Age is invalid" become "Name is required Age is
            // invalid".
            context.Result = new BadRequestObjectResult(
                new BaseResponse()
                {
                    ErrorMessage = string.Join(" ", resultErrors),
                    StatusCode = HttpStatusCode.BadRequest
                });
        }
    }
}
