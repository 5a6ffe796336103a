/*
 * Checks an AuthSettings request by hand and collects every failure into one FluentValidation
 * result. Each failure carries the error code "400".
 */
using System;
using FluentValidation.Results;
using BravaTia.ExtPlatformService.Models;

namespace BravaTia.ExtPlatformService.Validators;

public class ComponentAuthSettingsValidator
{
    public ValidationResult ValidateComponentAuthSettingsRequest(AuthSettings request)
    {
        var result = new ValidationResult();
        // A null model yields a single failure with an empty property name, and checking stops
        // there.
        if (request == null)
        {
            result.Errors.Add(new ValidationFailure(String.Empty, "Model required") { ErrorCode = $"{400}" });
            return result;
        }

        // With security disabled nothing else is checked, so the result has no errors and counts
        // as valid.
        if (!request.EnableSecurity)
            return result;
        
        // The checks run independently, so a request missing all four fields gets four failures.
        // Whitespace-only values count as missing, and Username and Audience are never checked.
        if (string.IsNullOrWhiteSpace(request.Authority))
        {
            result.Errors.Add(new ValidationFailure("Authority", "Authority required") { ErrorCode = $"{400}" });
        }
        if (string.IsNullOrWhiteSpace(request.ClientId))
        {
            result.Errors.Add(new ValidationFailure("ClientId", "ClientId required") { ErrorCode = $"{400}" });
        }
        if (string.IsNullOrWhiteSpace(request.ClientSecret))
        {
            result.Errors.Add(new ValidationFailure("ClientSecret", "ClientSecret required") { ErrorCode = $"{400}" });
        }
        if (string.IsNullOrWhiteSpace(request.ClientScope))
        {
            result.Errors.Add(new ValidationFailure("ClientScope", "ClientScope required") { ErrorCode = $"{400}" });
        }

        return result;
    }
}
