/*
 * Picks the validator for a domain creation request from its server type: Azure, Google and Okta
 * each go to their own validator, and every other value, including undefined enum values, goes to
 * the general LDAP validator. The four validators are injected once and kept for the life of this
 * object, and only one of them runs per call.
 */
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class CreateLdapDomainDtoValidator
    {
        private readonly LdapDomainDtoValidator _ldapDomainDtoValidator;
        
        private readonly CreateAzureLdapDomainDtoValidator _azureLdapDomainDtoValidator;

        private readonly CreateGoogleLdapDomainDtoValidator _googleLdapDomainDtoValidator;

        private readonly OktaLdapDomainDtoValidator _oktaLdapDomainDtoValidator;

        public CreateLdapDomainDtoValidator(
            LdapDomainDtoValidator ldapDomainDtoValidator,
            CreateAzureLdapDomainDtoValidator azureLdapDomainDtoValidator,
            CreateGoogleLdapDomainDtoValidator googleLdapDomainDtoValidator, 
            OktaLdapDomainDtoValidator oktaLdapDomainDtoValidator)
        {
            _ldapDomainDtoValidator = ldapDomainDtoValidator;
            _azureLdapDomainDtoValidator = azureLdapDomainDtoValidator;
            _googleLdapDomainDtoValidator = googleLdapDomainDtoValidator;
            _oktaLdapDomainDtoValidator = oktaLdapDomainDtoValidator;
        }

        public bool IsCreateLdapDomainDtoValid(CreateLdapDomainDto domainDto, out ValidationResult validationResult)
        {
            // Type is read before any validator runs, so a null dto throws here and never reaches
            // a PreValidate null check.
            switch (domainDto.Type)
            {
                case LdapServerType.Azure:
                {
                    validationResult = _azureLdapDomainDtoValidator.Validate(domainDto);
                    break;
                }
                case LdapServerType.Google:
                {
                    validationResult = _googleLdapDomainDtoValidator.Validate(domainDto);
                    break;
                }
                case LdapServerType.Okta:
                {
                    validationResult = _oktaLdapDomainDtoValidator.Validate(domainDto);
                    break;
                }
                default:
                {
                    validationResult = _ldapDomainDtoValidator.Validate(domainDto);
                    break;
                }
            }
            
            // Every branch assigns the out result, so callers get the chosen validator's errors
            // together with the boolean.
            return validationResult.IsValid;
        }
    }
}
