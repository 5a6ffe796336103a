/*
 * Turns failures into error state on API responses and into HTTP error objects, logging each one
 * through Serilog. The WriteErrorResponse overloads change a BaseApiResponse the caller already
 * holds. The overloads that take an exception log and set the display text only when an exception
 * is present, but they always set HasError. The Create*Response helpers all pass through
 * CreateErrorStatusResponse, which logs and builds a new ErrorResponse holding one message and an
 * HTTP status. Subclasses call these helpers from their catch blocks and their response checks.
 */
using System;
using System.Net;
using Serilog;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Common
{
    using BravaTia.ApiModels.Common.Response;

    public class BaseWorker
    {
        /// <summary>
        /// T only selects the logger context. With a null exception nothing is logged and
        /// ErrorMessage keeps its old value, yet HasError is still set.
        /// </summary>
        protected void WriteErrorResponse<T>(BaseApiResponse response, Exception e, string textForLog, string textForDisplay)
        {
            if (e is not null)
                Log.ForContext<T>().Error(e, textForLog);
            if (e is not null)
                response.ErrorMessage = textForDisplay;
            response.HasError = true;
        }

        /// <summary>
        /// Works like the overload above, except that the display text is also used as the log
        /// message.
        /// </summary>
        protected void WriteErrorResponse<T>(BaseApiResponse response, Exception e,
            string textForDisplay)
        {
            if (e is not null)
                Log.ForContext<T>().Error(e, textForDisplay);
            if (e is not null)
                response.ErrorMessage = textForDisplay;
            response.HasError = true;
        }
        
        protected void WriteErrorResponse<T>(BaseApiResponse response, Exception e,
            string textForDisplay, ResponseError errorCode)
        {
            if (e is not null)
                Log.ForContext<T>().Error(e, textForDisplay);
            if (e is not null)
                response.ErrorMessage = textForDisplay;
            response.HasError = true;
            // The error code is set even when e is null, so a caller can flag a coded error
            // without an exception.
            response.ErrorCode = errorCode;
        }

        protected void WriteErrorResponse(BaseApiResponse response, string text)
        {
            // A null text becomes an empty message rather than null.
            response.ErrorMessage = text??"";
            response.HasError = true;
        }

        protected void WriteErrorResponse(BaseApiResponse response, Models.BravaTia.ErrorResponse error, string textForDisplay)
        {
            var title = error.ErrorType.ToString();
            // The error type name is passed as the message template, and the error message is
            // passed as its single property value.
            Log.ForContext<BaseWorker>().Error(title, error.ErrorMessage);
             
            response.ErrorMessage = textForDisplay;
            response.HasError = true;
        }

        protected void WriteResponse<T>(BaseApiResponse response)
        {
            // This only logs a warning with the response's text; the response is not flagged as an
            // error.
            Log.ForContext<T>().Warning("Unexpected response from ServiceNow:{0}{1}", Environment.NewLine,response.ToString());
        }
        
        protected ErrorResponse CreateErrorResponse(Exception e, string text,
            string friendlyResponseMessage="")
        {
            return CreateErrorStatusResponse(e, text, System.Net.HttpStatusCode.InternalServerError, friendlyResponseMessage);
        }
        
        protected ErrorResponse CreateNotFoundResponse(Exception e, string text,
            string friendlyResponseMessage="")
        {
            return CreateErrorStatusResponse(e, text, System.Net.HttpStatusCode.NotFound, friendlyResponseMessage);
        }
        
        protected ErrorResponse CreateBadRequestResponse(Exception e, string text,
            string friendlyResponseMessage="")
        {
            return CreateErrorStatusResponse(e, text, System.Net.HttpStatusCode.BadRequest, friendlyResponseMessage);
        }
        
        protected ErrorResponse CreateServiceUnavailableResponse(Exception e, string text,
            string friendlyResponseMessage="")
        {
            return CreateErrorStatusResponse(e, text, System.Net.HttpStatusCode.ServiceUnavailable, friendlyResponseMessage);
        }
        
        protected ErrorResponse CreateErrorStatusResponse(Exception e, string text, HttpStatusCode status = HttpStatusCode.InternalServerError,
            string friendlyResponseMessage="")
        {
            Log.ForContext<BaseWorker>().Error(e, "CreateErrorStatusResponse: text" + text); 
            // Without a friendly message, the text and the exception message are joined: text
            // "Load failed" with e.Message "Timeout" gives "Load failed. Message:Timeout". A
            // friendly message replaces both.
            ErrorResponse response = new ErrorResponse
            {
                ErrorMessages = string.IsNullOrEmpty(friendlyResponseMessage)
                    ? new() { text + ". Message:" + e.Message }
                    : new() { friendlyResponseMessage },
                ErrorStatusCode = status
            };
            
            return response;
        }
        
    }
}
