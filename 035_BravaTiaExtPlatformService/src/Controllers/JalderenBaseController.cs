/*
 * Shared base for controllers that need consistent error handling. It turns an ErrorResponse, a
 * plain message or a FluentValidation result into an ObjectResult whose HTTP status is taken from
 * the error data. It logs each error through Serilog before returning. PrepareActionResult and
 * PrepareNoContentResult map a worker's IApiResponse to a result: an ErrorResponse becomes its
 * error status, and anything else becomes 200 or 204. For validation results, the status comes
 * from the first error's ErrorCode when it parses as an integer, and defaults to 400 otherwise.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using BravaTia.ApiModels.Common.Response;
using Serilog;
using System.Linq;
using System.Net;

namespace BravaTia.ExtPlatformService.Controllers
{
    public class JalderenBaseController : ControllerBase
    {
        protected IActionResult GetNoContentResponse(ErrorResponse response)
        {
            // Returns 204 when the response carries no error, so successful commands send no body.
            return response.HasError ? GetErrorResponse(response) : NoContent();
        }

        protected IActionResult GetErrorResponse(ErrorResponse response, int? statusCode = null)
        {
            // An explicit statusCode overrides the response's own ErrorStatusCode in both the log
            // and the result. For example, passing 409 sends 409 even if the response holds 400.
            Log.Error($"REST API responded with error. status={statusCode ?? (int)response.ErrorStatusCode}. response data={response}");
            return StatusCode(statusCode ?? (int)response.ErrorStatusCode, response);
        }
       
        private IActionResult GetErrorResponse(IApiResponse response)
        {
            // A direct cast that throws for any other IApiResponse type. Its callers reach it only
            // after checking that the response is an ErrorResponse.
            return GetErrorResponse((ErrorResponse)response);
        }

      
        protected IActionResult GetErrorResponse(string message)
        {
            // A bare message always becomes a single-entry error list with status 400.
            ErrorResponse errResponse = new ErrorResponse()
            {
                ErrorMessages = new System.Collections.Generic.List<string>()
                {
                    message
                },
                ErrorStatusCode = HttpStatusCode.BadRequest
            };
            Log.Error($"REST API responded with error. Response data={errResponse}");
            return GetErrorResponse(errResponse);
        }

        protected IActionResult GetErrorResponse(string message, HttpStatusCode statusCode)
        {
            ErrorResponse errResponse = new ErrorResponse()
            {
                ErrorMessages = new System.Collections.Generic.List<string>()
                {
                    message
                },
                ErrorStatusCode = statusCode
            };
            Log.Error($"REST API responded with error. status={statusCode}. response data={errResponse}");
            return GetErrorResponse(errResponse);
        }

        /// <summary>
        /// Same result as the ValidationResult overload. It also records the API name and, when a
        /// request is given, its JSON form in the log.
        /// </summary>
        protected IActionResult GetErrorActionResult<T>(ValidationResult validateResult, string api, T request = null)  where T : class
        {
            var status = GetStatusFromValidationResult(validateResult);
            var errorResponse = GetErrorResponseFromValidateResult(validateResult);
            var requestStr = request != null ? "Request=" + JsonConvert.SerializeObject(request) : "";
            Log.Error($"REST API responded with error. API={api}. status={status}. response data={errorResponse}. {requestStr}");
            return StatusCode((int)status, errorResponse);
        }

        protected IActionResult GetErrorResponse(ValidationResult validateResult)
        {
            var status = GetStatusFromValidationResult(validateResult);
            var errorResponse = GetErrorResponseFromValidateResult(validateResult);
            Log.Error($"REST API responded with error. status={status}. response data={errorResponse}.");
            return StatusCode((int)status, errorResponse);
        }

        private ErrorResponse GetErrorResponseFromValidateResult(ValidationResult validateResult)
        {
            ErrorResponse errorResponse = new ErrorResponse()
            {
                ErrorStatusCode = GetStatusFromValidationResult(validateResult),
                ErrorMessages = new System.Collections.Generic.List<string>()
            };
            // Every validation error message is kept, in the validator's order. Only the first
            // error influences the status code.
            foreach (var error in validateResult.Errors)
            {
                errorResponse.ErrorMessages.Add(error.ErrorMessage);
            }
            return errorResponse;
        }

        private HttpStatusCode GetStatusFromValidationResult(ValidationResult validateResult)
        {
            HttpStatusCode status = HttpStatusCode.BadRequest;
            // A null result or one without errors still yields 400, so the status is never left
            // unset.
            if (validateResult == null || !validateResult.Errors.Any())
                return status;
            var firstError = validateResult.Errors.FirstOrDefault();
            if (firstError == null)
                return status;
            // An ErrorCode of "404" gives 404 NotFound. A non-numeric code, such as a validator
            // name, leaves the status at 400.
            if (int.TryParse(firstError.ErrorCode, out int errorCode))
            {
                status = (HttpStatusCode)errorCode;
            }
            return status;
        }

        protected IActionResult PrepareActionResult(IApiResponse response)
        {
            // A null response gives 204, an ErrorResponse gives its own error status, and any
            // other response gives 200 with the response as the body.
            return response != null ? 
                (response is ErrorResponse error ? GetErrorResponse(response) : Ok(response)) :   
                NoContent();
        }

        protected IActionResult PrepareNoContentResult(IApiResponse response)
        {
            // A null response is not an ErrorResponse, so it also yields 204, the same as a
            // successful one.
            return response is ErrorResponse error ? GetErrorResponse(response) : new NoContentResult();
        }

    }
}
