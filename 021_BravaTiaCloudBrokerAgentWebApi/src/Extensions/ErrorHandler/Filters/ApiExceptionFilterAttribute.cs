/*
 * Runs in the MVC pipeline when an action throws, dispatching on the exception's exact runtime
 * type to a handler from a table built once in the constructor. An unmatched exception gets a
 * bad-request response only when model state is invalid; otherwise it stays unhandled and reaches
 * the /error middleware.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace BravaTia.CloudBrokerAgent.WebApi.Extensions.ErrorHandler.Filters
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ApiExceptionFilterAttribute : ExceptionFilterAttribute
    {
        private readonly IDictionary<Type, Action<ExceptionContext>> _exceptionHandlers;

        public ApiExceptionFilterAttribute(IDictionary<Type, Action<ExceptionContext>> dictionaryExceptions)
        {
            _exceptionHandlers = ExceptionsFilterHandler.GetExceptionsHandlers(dictionaryExceptions);
        }

        public override void OnException(ExceptionContext context)
        {
            HandleException(context);
            base.OnException(context);
        }

        private void HandleException(ExceptionContext context)
        {
            var type = context.Exception.GetType();
            // Lookup is by exact type, so a subclass of a mapped exception is not matched.
            if (_exceptionHandlers.TryGetValue(type, out var value))
            {
                _exceptionHandlers[type].Invoke(context);
                return;
            }

            if (!context.ModelState.IsValid)
            {
                ExceptionsFilterHandler.HandleInvalidModelStateException(context);
            }
        }
    }
}
