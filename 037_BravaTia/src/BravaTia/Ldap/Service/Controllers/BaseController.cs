/*
 * Shared base for the service's API controllers: it turns worker responses and FluentValidation
 * results into HTTP error results, and it builds CSV downloads. The GetErrorResponse overloads
 * return a full ErrorResponse object with a status. The ErrorResponse overloads return a small
 * anonymous body holding Message and Type. The validation-based helpers take the HTTP status from
 * the ErrorCode of the first validation failure.
 */
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using FluentValidation.Results;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System;
using System.IO;
using CsvHelper;


namespace BravaTia.Ldap.Service.Controllers
{
    [ApiController]
    public class BaseController : ControllerBase
    {
        /// <summary>
        /// An explicit statusCode takes priority over the response's ErrorStatusCode, which is
        /// otherwise cast to its numeric value.
        /// </summary>
        protected IActionResult GetErrorResponse(ErrorResponse response, int? statusCode = null)
        {
            return this.StatusCode(statusCode ?? (int)response.ErrorStatusCode, response);
        }

        protected IActionResult GetErrorResponse(string message)
        {
            var errorResponse = new ErrorResponse()
            {
                ErrorMessages = new List<string>() { message },
                ErrorStatusCode = HttpStatusCode.BadRequest,
                ErrorType = ResponseErrorType.LdapError
            };

            return GetErrorResponse(errorResponse);
        }

        /// <summary>
        /// Both calls use the same helper on the same input, so the HTTP status and the
        /// ErrorStatusCode in the body match.
        /// </summary>
        protected IActionResult GetErrorResponse(ValidationResult validateResult)
        {
            var statusCode = GetStatusFromValidationResult(validateResult);

            var response = GetErrorResponseFromValidateResult(validateResult);

            return StatusCode((int)statusCode, response);
        }


        private ErrorResponse GetErrorResponseFromValidateResult(ValidationResult validateResult)
        {
            var response = new ErrorResponse()
            {
                ErrorType = ResponseErrorType.LdapError,
                ErrorStatusCode = GetStatusFromValidationResult(validateResult),
                ErrorMessages = new List<string>()
            };

            foreach (var failure in validateResult.Errors)
            {
                response.ErrorMessages.Add(failure.ErrorMessage);
            }

            return response;
        }

        /// <summary>
        /// Only the first failure decides the status: an ErrorCode of "404" gives 404, while a null
        /// or non-numeric code such as "NotEmptyValidator" leaves 400, as do null or failure-free
        /// results.
        /// </summary>
        private HttpStatusCode GetStatusFromValidationResult(ValidationResult validateResult)
        {
            var status = HttpStatusCode.BadRequest;
            if (validateResult == null || !validateResult.Errors.Any())
            {
                return status;
            }

            var errorCode = validateResult.Errors.FirstOrDefault();
            if (errorCode == null)
            {
                return status;
            }

            if (int.TryParse(errorCode.ErrorCode, out int statusCode))
            {
                status = (HttpStatusCode)statusCode;
            }

            return status;
        }

        /// <summary>
        /// NotFound, Conflict, InternalServerError and UnprocessableEntity map to matching results;
        /// any other StatusCode, success codes included, becomes 400.
        /// </summary>
        protected IActionResult ErrorResponse(BaseResponse response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    return NotFound(GetErrorObject(response));
                case HttpStatusCode.Conflict:
                    return Conflict(GetErrorObject(response));
                case HttpStatusCode.InternalServerError:
                    return StatusCode(500, GetErrorObject(response));
                case HttpStatusCode.UnprocessableEntity:
                    return UnprocessableEntity(GetErrorObject(response));
                default:
                    return BadRequest(GetErrorObject(response));
            }
        }

        /// <summary>
        /// Only the first failure is examined; when there is none, an "Unknown error" failure
        /// stands in.
        /// </summary>
        protected IActionResult ErrorResponse(ValidationResult validateResult)
        {
            var failure = validateResult.Errors.FirstOrDefault();
            if (failure == null)
            {
                failure = new ValidationFailure("Error", "Unknown error");
            }

            // This is a substring match, so a code like "E404" also yields 404, and 404 is checked
            // before 409.
            if (failure.ErrorCode != null && failure.ErrorCode.Contains("404"))
            {
                return NotFound(new { Message = failure.ErrorMessage, Type = ResponseErrorType.LdapError });
            }
            if (failure.ErrorCode != null && failure.ErrorCode.Contains("409"))
            {
                return Conflict(new { Message = failure.ErrorMessage, Type = ResponseErrorType.LdapError });
            }

            return BadRequest(new { Message = $"One ore more validation errors occured: {failure.ErrorMessage}", Type = ResponseErrorType.LdapError });
        }

        protected IActionResult ErrorResponse(string message)
        {
            return BadRequest(new { Message = message, Type = ResponseErrorType.LdapError });
        }

        /// <summary>
        /// Joins all messages with single spaces, so "Name required" and "Id invalid" become "Name
        /// required Id invalid". It needs at least one failure, and a first ErrorCode that is null
        /// or an integer, because Aggregate and int.Parse throw otherwise.
        /// </summary>
        protected BaseResponse GetErrorBaseResponseFromValidationResult(ValidationResult validationResult)
        {
            var errorCode = validationResult.Errors.FirstOrDefault()?.ErrorCode;
            return new BaseResponse
            {
                HasError = true,
                ErrorMessage = validationResult.Errors.Select(e => e.ErrorMessage).Aggregate((total, current) => total + " " + current),
                StatusCode = errorCode == null ? HttpStatusCode.BadRequest : (HttpStatusCode)int.Parse(errorCode)
            };
        }

        /// <summary>
        /// capacity only sets the initial buffer size, and the stream grows beyond it as needed.
        /// </summary>
        protected FileStreamResult GetExportFile<T>(int capacity, IEnumerable<T> list, string title)
        {
            var stream = new MemoryStream(capacity);
            // AutoFlush pushes every write into the MemoryStream, so the CSV is complete before
            // the stream is rewound.
            var writer = new StreamWriter(stream) { AutoFlush = true };
            var csv = new CsvWriter(writer);

            csv.WriteRecords(list);
            // Rewinding makes the download start at the first byte rather than at the end.
            stream.Position = 0;

            // The UTC timestamp, precise to the second, gives distinct names to exports of one
            // title made in different seconds.
            var reportPeriod = $"{DateTime.UtcNow:yyyy_MM_dd_HH_mm_ss}";
            var fileDownloadName = $"{title}_{reportPeriod}.csv";

            return File(stream, "application/octet-stream", fileDownloadName);
        }

        private object GetErrorObject(BaseResponse response)
        {
            return new
            {
                Message = response.ErrorMessage,
                Type = response.ErrorType
            };
        }
    }
}
