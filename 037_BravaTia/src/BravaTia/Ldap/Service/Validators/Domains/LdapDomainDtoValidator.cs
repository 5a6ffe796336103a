/*
 * Validates a request to create a domain. Domain name, user name and password must be non-empty,
 * the port must not be negative, the type must be a defined enum value, and the name must not be
 * used by an existing domain. A null model is rejected in PreValidate with code "400" before any
 * rule runs.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class LdapDomainDtoValidator : AbstractValidator<CreateLdapDomainDto>
    {
        public LdapDomainDtoValidator(IDalDomains dalDomains)
        {
            RuleFor(x => x.DomainName)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Please provide a domain name");

            // This rule chain is separate from the NotEmpty check above, so it still runs when the
            // name is empty and reports its "409" apart from that "400".
            RuleFor(x => x.DomainName)
                .Must(x => !dalDomains.Any(d => d.DomainName == x))
                .WithErrorCode("409")
                .WithMessage(@"There already exists a domain with this name.");

            RuleFor(x => x.UserName)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Please provide a domain user name");

            RuleFor(x => x.Password)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Please provide a domain password");

            // Zero passes, and no upper bound is enforced here.
            RuleFor(x => x.Port)
                .GreaterThanOrEqualTo(0)
                .WithErrorCode("400")
                .WithMessage("Please provide a valid port number");

            RuleFor(x => x.Type)
                .IsInEnum()
                .WithErrorCode("400")
                .WithMessage("Wrong domain type");
        }

        protected override bool PreValidate(ValidationContext<CreateLdapDomainDto> context, ValidationResult result)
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
