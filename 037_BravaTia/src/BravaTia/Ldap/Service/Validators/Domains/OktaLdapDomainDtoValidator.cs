/*
 * Validates a request to create an Okta-backed domain. Domain name, client id and client secret
 * are required, and the secret must parse as a JSON Web Key. Unlike the other domain validators,
 * it takes no data-layer dependency and does not override PreValidate.
 */
using System;
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using Okta.Sdk.Client;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class OktaLdapDomainDtoValidator : AbstractValidator<CreateLdapDomainDto>
    {
        public OktaLdapDomainDtoValidator()
        {
            RuleFor(x => x.DomainName)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Please provide the okta domain");

            RuleFor(s => s.ClientId)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Client ID is required");

            RuleFor(s => s.ClientSecret)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Client Private Key is required")
                .Must(x =>
                {
                    try
                    {

                        // The configuration is built only to test the format, and any exception
                        // becomes a rule failure. An empty secret can also reach this check and
                        // add its message next to the "required" one.
                        var oktaConfig = new JsonWebKeyConfiguration(x);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }).WithMessage("Bad format, 'Client Private Key' should be a JsonWebKey string");
        }
    }
}
