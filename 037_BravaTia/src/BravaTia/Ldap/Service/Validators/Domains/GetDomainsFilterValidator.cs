/*
 * Validates an agent id used to filter domains: 0 means no filter and passes, while any other
 * value must match an existing agent in the data layer, else it fails with code "400".
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class GetDomainsFilterValidator : AbstractValidator<int>
    {
        public GetDomainsFilterValidator(IDalAgent dalAgent)
        {
            When(w => w != 0, () => { 
                RuleFor(x => x)
                .Must(m => dalAgent.Any(a => a.AgentId == m))
                .WithErrorCode("400")
                .WithMessage($"Please provide a valid Agent Id.");
            });
        }

        public bool IsFilterValid(int agentId, out ValidationResult validationResult)
        {
            validationResult = this.Validate(agentId);
            return validationResult.IsValid;
        }
    }
}
