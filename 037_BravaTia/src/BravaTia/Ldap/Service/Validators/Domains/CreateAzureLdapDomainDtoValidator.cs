/*
 * Validates Azure domain creation requests by requiring a client secret, a client id and a tenant
 * id, each failing with code 400; a null model instead gets a single 400 failure from PreValidate.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapDomains;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class CreateAzureLdapDomainDtoValidator : AbstractValidator<CreateLdapDomainDto>
    {
        public CreateAzureLdapDomainDtoValidator()
        {
            RuleFor(x => x.ClientSecret)
                .NotEmpty()
                .WithMessage("Please provide a client secret")
                .WithErrorCode("400");
            
            RuleFor(x => x.ClientId)
                .NotEmpty()
                .WithMessage("Please provide a client id")
                .WithErrorCode("400");
            
            RuleFor(x => x.TenantId)
                .NotEmpty()
                .WithMessage("Please provide a Directory (Tenant) Id")
                .WithErrorCode("400");
        }

        protected override bool PreValidate(ValidationContext<CreateLdapDomainDto> context, ValidationResult result)
        {
            if (context.InstanceToValidate != null)
            {
                return true;
            }
            
            result.Errors.Add(new ValidationFailure("","Please ensure a model was supplied.")
            {
                ErrorCode = "400"
            });
            return false;
        }

        /// <summary>
        /// Runs synchronous validation and returns the full result through the out parameter, so
        /// callers can branch on the boolean and still report every error.
        /// </summary>
        public bool IsCreateLdapDomainDtoValid(CreateLdapDomainDto domainDto, out ValidationResult validationResult)
        {
            validationResult = Validate(domainDto);
            
            return validationResult.IsValid;
        }
    }
}
