/*
 * Validates a partial update of a domain. The id must exist, and each optional field is checked
 * only when it is supplied, so a null name, port or type passes. A new name must not match the
 * name of any other domain, ignoring case, which lets a domain keep its own name. When the type is
 * Okta, the client secret is required and must parse as a JSON Web Key. IsUpdateLdapDomainDtoValid
 * runs all of this and returns the flag together with the detailed result.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using Okta.Sdk.Client;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class UpdateLdapDomainDtoValidator : AbstractValidator<UpdateLdapDomainDto>
    {
        public UpdateLdapDomainDtoValidator(IDalDomains dalDomains)
        {
            RuleFor(x => x.DomainId)
                .Must(m => dalDomains.Any(d => d.DomainId == m))
                .WithErrorCode("404")
                .WithMessage(x => $"Domain {x.DomainId} is not found");

            When(w => !string.IsNullOrWhiteSpace(w.DomainName), () =>
            {
                // The rule targets an anonymous pair so that the check can exclude the domain's
                // own id. Both sides are lowered before comparing, so "Corp" conflicts with "corp"
                // when the two belong to different domain ids.
                RuleFor(x => new { x.DomainName, x.DomainId })
                    .Must(m => !dalDomains.Any(d =>
                        d.DomainId != m.DomainId &&
                        d.DomainName.ToLower() == m.DomainName.ToLower()))
                    .WithErrorCode("409")
                    .WithMessage(@"There is already a Domain with this name.");
            });

            When(w => w.Port.HasValue, () =>
             {
                 RuleFor(x => x.Port)
                     .GreaterThanOrEqualTo(0)
                     .WithErrorCode("400")
                     .WithMessage("Wrong domain port number");
             });

            When(w => w.Type.HasValue, () =>
            {
                RuleFor(x => x.Type)
                   .IsInEnum()
                   .WithErrorCode("400")
                   .WithMessage("Wrong domain server type");
            });

            //Okta
            When(w => w.Type.GetValueOrDefault() == LdapServerType.Okta, () =>
            {
                // A null Type becomes the enum's zero value in the condition above, so this block
                // runs only if that value, or an explicit Type, equals Okta.
                RuleFor(s => s.ClientSecret)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Client Private Key is required.")
                .Must(x =>
                {
                    // Parsing only tests the format; the built configuration is discarded, and any
                    // exception is turned into a failure with the "Bad format" message.
                    try
                    {

                        var oktaConfig = new JsonWebKeyConfiguration(x);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                })
                .WithMessage("Bad format, 'Client Private Key' should be a JsonWebKey string.");
            });
        }

        protected override bool PreValidate(ValidationContext<UpdateLdapDomainDto> context, ValidationResult result)
        {
            if (context.InstanceToValidate is not null) return true;

            result.Errors.Add(new ValidationFailure(string.Empty, "Please ensure a model was supplied.")
            {
                ErrorCode = "400"
            });

            return false;
        }
        public bool IsUpdateLdapDomainDtoValid(UpdateLdapDomainDto domainDto, out ValidationResult validationResult)
        {
            validationResult = this.Validate(domainDto);
            return validationResult.IsValid;
        }
    }
}
