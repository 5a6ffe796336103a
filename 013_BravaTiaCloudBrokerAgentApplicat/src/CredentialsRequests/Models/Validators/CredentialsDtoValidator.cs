/*
 * FluentValidation rules for CredentialsDto. PluginType must be a defined enum value. Credentials
 * must be non-empty, and its ValueKind property, read through reflection, must be a JSON object.
 */
using FluentValidation;
using System.Text.Json;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models.Validators;

public class CredentialsDtoValidator : AbstractValidator<CredentialsDto>
{
    public CredentialsDtoValidator()
    {
        // With Stop, each rule ends at its first failure, so the Must check runs only after
        // NotEmpty passes.
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(x => x.PluginType)
            .NotNull()
            .IsInEnum();

        RuleFor(x => x.Credentials)
            .NotEmpty()
            .Must(x => x?.GetType()?.GetProperty("ValueKind")?.GetValue(x) == JsonValueKind.Object)
            .WithMessage("Please fill correct object form for credentials.");
    }
}
