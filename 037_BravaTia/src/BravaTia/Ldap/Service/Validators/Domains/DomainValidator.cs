/*
 * Checks that a domain id refers to a domain that exists in the data layer, and reports failures
 * with string error codes: "404" for an unknown id and "400" for a null model. The helper methods
 * wrap a bare id in a new LdapDomain and run the single rule against it.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class DomainValidator : AbstractValidator<LdapDomain>
    {
        public DomainValidator(IDalDomains dalDomains)
        {

            RuleFor(x => x.DomainId)
                .Must(m => dalDomains.Any(d => d.DomainId == m))
                .WithErrorCode("404")
                .WithMessage(x => $"Domain {x.DomainId} is not found");
        }

        public bool IsDomainValid(int domainId, out ValidationResult validationResult)
        {
            validationResult = this.Validate(new LdapDomain{ DomainId = domainId});
            return validationResult.IsValid;
        }

        public bool IsOptionalDomainIdValid(int? domainId, out ValidationResult validationResult)
        {
            validationResult = this.Validate(new LdapDomain{ DomainId = domainId ?? 0});
            // A null id skips the check and counts as valid. The rule still runs with id 0, so
            // validationResult can hold a failure even when this returns true.
            return !domainId.HasValue || validationResult.IsValid;
        }

        protected override bool PreValidate(ValidationContext<LdapDomain> context, ValidationResult result)
        {
            if (context.InstanceToValidate is not null) return true;

            result.Errors.Add(new ValidationFailure(string.Empty, "Please ensure a model was supplied.")
            {
                ErrorCode = "400"
            });

            return false;
        }
    }
}
