/*
 * Checks an uploaded installer in two rules: presence, non-zero length and an .msi name, then
 * content inspection by the injected IMsiValidator, whose errors are copied into this result.
 * Because the class cascade mode is Stop, a failure in the first rule keeps the second, costlier
 * rule from running.
 */
using FluentValidation;
using Microsoft.AspNetCore.Http;
using BravaTia.CloudBrokerAgent.Application.Validators;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater.UploadSaaSAgentMsiUpdater;

public class UploadCloudBrokerInstallerValidator : AbstractValidator<UploadCloudBrokerInstallerCommand>
{
    public UploadCloudBrokerInstallerValidator(IMsiValidator msiValidator)
    {
        ClassLevelCascadeMode = CascadeMode.Stop;

        // Basic file validation first (cheap checks)
        RuleFor(r => r.File)
            .NotNull().WithMessage("File is required.")
            .Must(f => f is { Length: > 0 }).WithMessage("File is empty.")
            .Must(f => f.FileName.EndsWith(".msi", StringComparison.OrdinalIgnoreCase))
            .WithMessage("Only .msi files are allowed.");

        // MSI content validation (expensive check) - only if basic validation passes
        RuleFor(r => r.File)
            .CustomAsync(async (file, context, ct) =>
            {
                // Skip if file is null or empty (basic validation already failed)
                if (file is null or { Length: 0 })
                    return;

                // Reaching this call means the file exists and has content, since the guard above
                // returns early for null or empty files.
                var result = await msiValidator.ValidateFileAsync(file);
                
                if (!result.IsValid)
                {
                    foreach (var error in result.Errors)
                    {
                        // Each error becomes one failure on property "file", keeping its message
                        // and error code.
                        var failure = new FluentValidation.Results.ValidationFailure(
                            "file",
                            error.ErrorMessage)
                        {
                            ErrorCode = error.ErrorCode
                        };
                        context.AddFailure(failure);
                    }
                }
            });
    }
}
