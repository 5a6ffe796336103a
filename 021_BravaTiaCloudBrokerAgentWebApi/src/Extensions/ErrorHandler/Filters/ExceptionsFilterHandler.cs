/*
 * Supplies the handler table and the handlers that ApiExceptionFilterAttribute invokes.
 * FluentValidation's ValidationException is always mapped, and caller-supplied mappings are added
 * beside it. Each handler sets a 400 BadRequestObjectResult carrying a BaseResponse and marks the
 * exception handled, so MVC stops propagating it.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc;
using System.Diagnostics.CodeAnalysis;
using BravaTia.CloudBrokerAgent.Helpers.Models;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler.Filters
{
    [ExcludeFromCodeCoverage]
    internal static class ExceptionsFilterHandler
    {
        /// <summary>
        ///     Get all the exception and their handling
        /// </summary>
        /// <returns>
        ///     A mapping of <see cref="FluentValidation.ValidationException"/> to the method
        ///     that will handle it as well as mapping of the param manualDictionaryExceptions
        /// </returns>
        internal static IDictionary<Type, Action<ExceptionContext>> GetExceptionsHandlers(
            IDictionary<Type, Action<ExceptionContext>> manualDictionaryExceptions)
        {
            var dictionaryExceptions = new Dictionary<Type, Action<ExceptionContext>>
            {
                { typeof(ValidationException), HandleValidationException }
            };

            // Add throws ArgumentException if the caller also maps ValidationException, so the
            // built-in handler cannot be replaced this way.
            foreach (var (type, action) in manualDictionaryExceptions)
            {
                dictionaryExceptions.Add(type, action);
            }

            return dictionaryExceptions;
        }

        internal static void HandleInvalidModelStateException(ExceptionContext context)
        {
            // Reports the exception's own message, not the model-state entries.
            var problemDetails = new BaseResponse()
            {
                ErrorMessage = context.Exception.Message
            };
            context.Result = new BadRequestObjectResult(problemDetails);

            context.ExceptionHandled = true;
        }

        internal static void HandleValidationException(ExceptionContext context)
        {
            var exception = (ValidationException)context.Exception;
            // Maps each property name to its error messages; the inner Where re-selects the same
            // messages that the group already holds.
            var errorsList = exception.Errors.GroupBy(x => x.PropertyName).ToDictionary(x => x.Key,
                x => exception.Errors.Where(y => y.PropertyName == x.Key).Select(x => x.ErrorMessage).ToArray());

            // Messages of one property are joined by comma and the groups by space, so errors Name
            // A, Name B and Age C give "A, B C".
            string errorMessageString = string.Join(" ", errorsList.Select(kvp => string.Join(", ", kvp.Value)));

            context.Result = new BadRequestObjectResult(new BaseResponse(errorMessageString));
            context.ExceptionHandled = true;
        }
    }
}
