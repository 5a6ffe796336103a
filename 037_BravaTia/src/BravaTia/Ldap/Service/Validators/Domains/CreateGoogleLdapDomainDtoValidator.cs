/*
 * Validates Google domain creation requests: a domain name is required with code 400, and the user
 * name must be non-empty and pass the library's ASP.NET Core compatible email check, whose
 * failures carry no explicit error code.
 */
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.LdapDomains;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class CreateGoogleLdapDomainDtoValidator :AbstractValidator<CreateLdapDomainDto>
    {
        public CreateGoogleLdapDomainDtoValidator()
        {
            RuleFor(x => x.DomainName)
                .NotEmpty()
                .WithMessage("Please provide a domain")
                .WithErrorCode("400");

            RuleFor(s => s.UserName)
                .NotEmpty()
                .WithMessage("Username is required")
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .WithMessage("A valid username is required");
        }
    }
}
