/*
 * Turns service results into HTTP responses: null gives 204, any object that is not a BaseResponse
 * gives 200, and a BaseResponse is mapped by GetResponse from HasError and StatusCode.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Microservices.Responses;
using FluentValidation.Results;
using System.Net;

namespace BravaTia.Microservices.Controllers;

[ApiController]
public class BaseController : ControllerBase
{
    protected IActionResult PrepareActionResult(object response)
    {
        if (response == null)
        {
            return NoContent();
        }

        if (response is not BaseResponse baseResponse)
        {
            return Ok(response);
        }

        return GetResponse(baseResponse);
    }

    protected IActionResult PrepareNoContentResult(BaseResponse response)
    {
        if (response.HasError == false)
        {
            return NoContent();
        }

        return GetResponse(response);
    }

    /// <summary>
    /// Needs at least one error, since Aggregate throws on an empty list, and each ErrorCode must
    /// be numeric text. Errors ("A", code "404") and ("B", "400") give message "A B" with status
    /// 404, which becomes NotFound.
    /// </summary>
    protected IActionResult GetResponseFromValidationResult(ValidationResult validationResult)
    {
        var firstError = validationResult.Errors.FirstOrDefault()?.ErrorCode;
        var baseResponse = new BaseResponse
        {
            ErrorMessage = validationResult.Errors
                .Select(e => e.ErrorMessage)
                .Aggregate((total, current) => total + " " + current),
            StatusCode = (HttpStatusCode)(firstError == null ? 400 : int.Parse(firstError))
        };

        return GetResponse(baseResponse);
    }

    private IActionResult GetResponse(BaseResponse response)
    {
        if (response.HasError)
        {
            // Any other error status, such as 401, falls through to BadRequest.
            var result = response.StatusCode switch
            {
                HttpStatusCode.NotFound => NotFound(response),
                HttpStatusCode.Conflict => Conflict(response),
                HttpStatusCode.InternalServerError => StatusCode(500, response),
                HttpStatusCode.UnprocessableEntity => UnprocessableEntity(response),
                _ => BadRequest(response)
            };

            return result;
        }

        return Ok(response);
    }
}
