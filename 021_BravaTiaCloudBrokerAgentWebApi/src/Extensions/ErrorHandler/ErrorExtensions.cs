/*
 * Registers the two error paths. One is the global exception-handling middleware that forwards to
 * /error; the other is an MVC exception filter built from caller-supplied pairs of exception type
 * and handler.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler.Filters;
using System.Diagnostics.CodeAnalysis;
using FluentValidation;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler
{
    [ExcludeFromCodeCoverage]
    public static class ErrorExtensions
    {
        public static void SetupExceptionsHandler(this WebApplication app)
        {
            app.UseExceptionHandler("/error");
        }

        public static MvcOptions AddExceptionsFilters(this MvcOptions options,
            params KeyValuePair<Type, Action<ExceptionContext>>[] exceptionKeyValuePair)
        {
            // Building the dictionary throws ArgumentException if two pairs share an exception
            // type.
            var dictionaryExceptions = new Dictionary<Type, Action<ExceptionContext>>(exceptionKeyValuePair);
            // One filter instance is shared by every controller action.
            options.Filters.Add(new ApiExceptionFilterAttribute(dictionaryExceptions));
            return options;
        }
    }
}
