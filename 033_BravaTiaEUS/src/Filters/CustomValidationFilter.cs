/*
 * Stops an action from running when model binding or validation failed, and answers with a JSON
 * ValidationErrorResponse that lists every error message from ModelState.
 */
#region

using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using BravaTia.Shared.Models;

#endregion

namespace BravaTia.EUS.Filters;

public class CustomValidationFilter : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Setting context.Result below short-circuits the pipeline, so the action body never runs
        // with invalid input.
        if (!context.ModelState.IsValid)
        {
            // A status of 400 or above that is already on the response is kept for the JSON
            // result; anything lower becomes 400.
            var response = context.HttpContext.Response;

            // Collect validation errors
            var errorMessages = context.ModelState.Values
                                       .Where(v => v.Errors.Count > 0)
                                       .SelectMany(v => v.Errors)
                                       .Select(e => e.ErrorMessage)
                                       .ToList();

            // Default Status Code for for improper request
            if (response.StatusCode < 400)
            {
                // Set the status code if not already set by an exception
                response.StatusCode = 400;
            }

            // Return the validation error response
            context.Result = new JsonResult(new ValidationErrorResponse { ErrorMessages = errorMessages }) { ContentType = "application/json", StatusCode = response.StatusCode };
        }
        else
        {
            // With valid input, the base handling runs and the action executes normally.
            base.OnActionExecuting(context);
        }
    }
}
