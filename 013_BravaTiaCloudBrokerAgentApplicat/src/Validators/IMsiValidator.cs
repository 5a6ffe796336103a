/*
 * Async FluentValidation check of an uploaded installer file that returns a ValidationResult.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;

namespace BravaTia.CloudBrokerAgent.Application.Validators;

public interface IMsiValidator
{
    Task<ValidationResult> ValidateFileAsync(IFormFile file);
}
