/*
 * Validates the add-credentials command: PluginType must be a defined enum value, and the whole
 * command must also pass the shared CredentialsDtoValidator rules, which apply because the command
 * inherits CredentialsDto.
 */
using FluentValidation;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models.Validators;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddCredentialsCommand;

public class AddCredentialsCommandValidator : AbstractValidator<AddCredentialsCommand>
{
    public AddCredentialsCommandValidator()
    {
        RuleFor(x => x.PluginType).IsInEnum();
        RuleFor(x => x).SetValidator(new CredentialsDtoValidator());
    }
}
