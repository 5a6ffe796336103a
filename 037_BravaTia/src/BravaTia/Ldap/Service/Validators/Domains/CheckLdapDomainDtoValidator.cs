/*
 * Validates a request to check an LDAP domain connection: the agent id must be non-zero and
 * resolve to an agent through the data layer, the type must be a defined enum value, and a domain
 * name must be present. Further credential rules depend on the server type: user name and password
 * for types other than Azure, Google and Okta, client id, secret and tenant for Azure, a user name
 * for Google, and a client id plus a JSON Web Key private key for Okta. A null model is rejected
 * in PreValidate before any rule runs. Because the agent lookup is asynchronous, callers go
 * through IsCheckLdapDomainDtoAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Okta.Sdk.Client;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Domains{
    public class CheckLdapDomainDtoValidator: AbstractValidator<CheckLdapDomainDto>
    {

        public CheckLdapDomainDtoValidator(IDalAgent dalAgent)
        {
            // Cascade Stop keeps a zero id at the single 400 failure and skips the DAL lookup;
            // only a non-zero id reaches the 404 existence check.
            RuleFor(x => x.CheckAgentId)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Agent is required")
                .WithErrorCode("400")
                .MustAsync(async (m,cancellation) =>
                {
                    // Negative ids pass NotEmpty but are treated as not found here without a DAL
                    // call, e.g. -5 yields "Agent -5 is not found" with code 404.
                    var isIdValid = m > 0;

                    if (isIdValid)
                    {
                        isIdValid = await dalAgent.GetAgentAsync(m) != null;
                       
                    }

                    return isIdValid;
                })
                .WithMessage(x => $"Agent {x.CheckAgentId} is not found")
                .WithErrorCode("404");
            
            RuleFor(x => x.Type)
                .IsInEnum()
                .WithMessage("Wrong value of domain type")
                .WithErrorCode("400");

            // For Google and Okta an empty name also fails the per-type DomainName rule below, so
            // it is reported twice.
            RuleFor(x => x.DomainName)
                .NotEmpty()
                .WithMessage("Domain Name is required")
                .WithErrorCode("400");
            
            
            
          
            // Any type outside the three cloud providers, including values that already failed
            // IsInEnum, falls into this user name and password branch.
            When(w => w.Type != LdapServerType.Azure && w.Type != LdapServerType.Google && w.Type != LdapServerType.Okta, () =>
            {
                RuleFor(x => x.UserName)
                    .NotEmpty()
                    .WithMessage("Domain user name is required")
                    .WithErrorCode("400");

                RuleFor(x => x.Password)
                    .NotEmpty()
                    .WithMessage("Domain password is required")
                    .WithErrorCode("400");
            });

            When(w => w.Type == LdapServerType.Azure, () =>
            {
                RuleFor(x => x.ClientId)
                    .NotEmpty()
                    .WithMessage("Client Id is required.")
                    .WithErrorCode("400");

                RuleFor(x => x.ClientSecret)
                    .NotEmpty()
                    .WithMessage("Client secret is required.")
                    .WithErrorCode("400");
                
                RuleFor(x => x.TenantId)
                    .NotEmpty()
                    .WithMessage("Directory (Tenant) Id is required.")
                    .WithErrorCode("400");
            });

            When(w => w.Type == LdapServerType.Google, () =>
            {
                RuleFor(x => x.DomainName)
                    .NotEmpty()
                    .WithMessage("Domain Name is required.")
                    .WithErrorCode("400");

                RuleFor(x => x.UserName)
                    .NotEmpty()
                    .WithMessage("User Name is required.")
                    .WithErrorCode("400");
            });
            
            When(w => w.Type == LdapServerType.Okta, () =>
            {
                RuleFor(x => x.DomainName)
                    .NotEmpty()
                    .WithMessage("Domain Name is required.")
                    .WithErrorCode("400");

                RuleFor(x => x.ClientId)
                    .NotEmpty()
                    .WithMessage("Client ID is required.")
                    .WithErrorCode("400");

                RuleFor(x => x.ClientSecret)
                    .NotEmpty()
                    .WithMessage("Client Private Key us required.")
                    .WithErrorCode("400")
                    .Must(x=>
                    {
                        // The key is accepted only if the Okta SDK's JsonWebKeyConfiguration can
                        // be built from the string, and any exception counts as a bad format. This
                        // Must sets no error code of its own, and under the default cascade it
                        // still runs when NotEmpty has already failed.
                        try
                        {
                            var jwk = new JsonWebKeyConfiguration(x);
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

        /// <summary>
        /// Returning false stops all rules, so a null model yields exactly one failure with an
        /// empty property name and code 400.
        /// </summary>
        protected override bool PreValidate(ValidationContext<CheckLdapDomainDto> context, ValidationResult result)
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
        /// Passes no cancellation token, so the caller cannot cancel the agent lookup.
        /// </summary>
        public async Task<ValidationResult> IsCheckLdapDomainDtoAsync(CheckLdapDomainDto checkLdapDomainDto)
        {
            return await base.ValidateAsync(checkLdapDomainDto, CancellationToken.None);
        }
    }
}
