/*
 * Validates an optional domain filter: 0 means no filter and skips the rule and the data layer
 * entirely. Any other value must match an existing domain ID, or it fails with code 400.
 */
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Agents
{
	public class GetAgentsFilterValidator : AbstractValidator<int>
	{
		public GetAgentsFilterValidator(IDalDomains dalDomains)
		{
			// For example, 0 is always valid, while 7 is valid only if a domain with ID 7 exists.
			When(w => w != 0, () =>
				RuleFor(x => x).Must(m =>
				{
					if (!dalDomains.Any(d => d.DomainId == m))
						return false;

					return true;
				}).WithErrorCode("400").WithMessage("Please provide a valid Domain Id."));
		}

		public bool IsFilterValid(int domainId, out ValidationResult validationResult)
		{
			validationResult = Validate(domainId);

			return validationResult.IsValid;
		}
	}
}
