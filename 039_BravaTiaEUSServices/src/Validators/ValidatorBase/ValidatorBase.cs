/*
 * Base validator that also hooks ASP.NET validation: after validation it may set the HTTP status
 * from the first failure's error code and return the failures stripped to property and message.
 */
using FluentValidation;
using FluentValidation.AspNetCore;
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Net;

namespace BravaTia.EUS.Services.Validators.ValidatorBase
{
    public class ValidatorBase<T> : AbstractValidator<T>, IValidatorInterceptor
    {
        public IValidationContext BeforeAspNetValidation(ActionContext actionContext, IValidationContext commonContext)
        {
            return commonContext;
        }

        public ValidationResult AfterAspNetValidation(
            ActionContext actionContext,
            IValidationContext validationContext,
            ValidationResult result)
        {
            if ((result.Errors == null) || (result.Errors.Count == 0))
            {
                return new ValidationResult();
            }

            // A code "400" parses and is a defined HttpStatusCode, so the response becomes 400; a
            // non-numeric code leaves the status as it is.
            if (int.TryParse(result.Errors.First().ErrorCode, out var statusCode) &&
                System.Enum.IsDefined(typeof(HttpStatusCode), statusCode))
            {
                actionContext.HttpContext.Response.StatusCode = statusCode;
            }

            // The failures are rebuilt with only property name and message, so error codes do not
            // reach the caller.
            return new ValidationResult(result.Errors.Select(f => new ValidationFailure(f.PropertyName, f.ErrorMessage)));
        }
    }
}
