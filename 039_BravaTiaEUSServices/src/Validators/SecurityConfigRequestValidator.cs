/*
 * Fails every request, whatever its content, while security is off; ValidatorBase turns the "400"
 * code into the response status.
 */
using BravaTia.Shared.DI;
using FluentValidation;
using BravaTia.Shared.Models.Config.Requests;

namespace BravaTia.EUS.Services.Validators
{
    public class SecurityConfigRequestValidator : ValidatorBase.ValidatorBase<SecurityConfigRequest>
    {
        public SecurityConfigRequestValidator(IConfig config)
        {
            RuleFor(x => x)
                .Must(m => config.UseSecurity)
                .WithErrorCode("400")
                .WithMessage("To change security config you have to enable security for End-User Services");
        }
    }
}
