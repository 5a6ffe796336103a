/*
 * Base class that gives every worker a logger and the app config. It also provides helpers that
 * turn an exception or a validation failure into a filled-in response. The Write helpers fill the
 * single-message BaseResponse or append to a batch ErrorResponse, and the Create helpers replace
 * an ErrorResponse's ErrorMessages list. The Set helpers mark a BaseResponse as a validation error
 * with a chosen status. Exception helpers log before their null check, so a null response still
 * leaves a log entry, and every response helper returns quietly on null.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using BravaTia.Ldap.Dal;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Net;

namespace BravaTia.Ldap.Service.Workers
{
    public class BaseWorker
    {
        protected readonly ILogger Logger;
        protected readonly ILdapServiceAppConfig AppConfig;

        protected BaseWorker(ILogger logger, ILdapServiceAppConfig appConfig)
        {
            Logger = logger;
            AppConfig = appConfig;
        }

        protected void WriteErrorResponse(BaseResponse response, Exception e, string text, string friendlyResponseMessage = "")
        {
            Logger.LogError(e, text);

            if (response == null)
                return;
            // With text "Load failed", exception message "timeout" and no friendly text, the
            // message becomes "timeout. Load failed.".
            response.ErrorMessage = !string.IsNullOrEmpty(friendlyResponseMessage) ? friendlyResponseMessage : $"{e.Message}. {text}.";
            response.HasError = true;
            response.StatusCode = HttpStatusCode.InternalServerError;
        }
        
        protected void WriteBatchErrorResponse(BravaTia.ApiModels.Common.Response.ErrorResponse response, Exception e, string text, string friendlyResponseMessage = "")
        {
            Logger.LogError(e, text);

            if (response == null)
                return;
            // Appends instead of replacing, so several failures in one batch accumulate;
            // ErrorMessages has to exist already for Add to work.
            response.ErrorMessages.Add(!string.IsNullOrEmpty(friendlyResponseMessage) ? friendlyResponseMessage : $"{e.Message}. {text}.");
            response.ErrorStatusCode = HttpStatusCode.InternalServerError;
        }

        protected void CreateErrorResponse(ErrorResponse response, Exception e, string text, string friendlyResponseMessage = "")
        {
            Logger.LogError(e, text);

            if (response == null)
                return;
            // Replaces any earlier messages: text "GetAgentsAsync error" with exception message
            // "timeout" gives "GetAgentsAsync error. Message:timeout". ErrorType is not set here,
            // unlike in the status helpers.
            response.ErrorMessages = string.IsNullOrEmpty(friendlyResponseMessage) ?
                new List<string> { $"{text}. Message:{e.Message}" } : 
                new List<string> { friendlyResponseMessage };

            response.ErrorStatusCode = HttpStatusCode.InternalServerError;
        }

        protected void CreateNotFoundResponse(ErrorResponse response, string text)
        {
            CreateErrorStatusResponse(response, HttpStatusCode.NotFound, text);
        }

        protected void SetNotFoundResponse(BaseResponse response, string text)
        {
            SetErrorStatusResponse(response, HttpStatusCode.NotFound, text);
        }

        protected void SetBadRequestResponse(BaseResponse response, string text)
        {
            SetErrorStatusResponse(response, HttpStatusCode.BadRequest, text);
        }
        
        protected void CreateBadRequestResponse(ErrorResponse response, string text)
        {
            CreateErrorStatusResponse(response, HttpStatusCode.BadRequest, text);
        }

        protected void CreateServiceUnavailableResponse(ErrorResponse response, string text)
        {
            CreateErrorStatusResponse(response, HttpStatusCode.ServiceUnavailable, text);
        }

        private void SetErrorStatusResponse(BaseResponse response, HttpStatusCode status, string text)
        {
            if (response == null)
                return;
            response.ErrorMessage = text;
            response.HasError = true;
            // Status-based failures are marked as validation errors, which keeps them apart from
            // the 500s set by the exception helpers.
            response.ErrorType = ResponseErrorType.ValidationError;
            response.StatusCode = status;
        }

        protected void CreateErrorStatusResponse(ErrorResponse response, HttpStatusCode status, string text)
        {
            if (response == null)
                return;
            response.ErrorMessages = new List<string>
            {
                text
            };
            response.ErrorType = ResponseErrorType.ValidationError;
            response.ErrorStatusCode = status;
        }
        
        /// <summary>
        /// Builds a new NLog factory on each call and returns a logger typed by T.
        /// </summary>
        protected static ILogger<T> GetLogger<T>()
        {
            var nlogLoggerFactory = new NLogLoggerFactory();
            return nlogLoggerFactory.CreateLogger<T>();
        }
    }
}
