/*
 * Validates the general config DTO with FluentValidation rules set up in the constructor, and
 * every failure carries error code 400. For a null DTO, IsServiceConfigDtoValid returns one
 * hand-made failure instead of calling Validate on it.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;

namespace BravaTia.Ldap.Service.Validators.Config
{
    /// <summary>
    /// The BravaTia-server connection rules of JalderenConnectionValidator, plus the service's own
    /// host (with protocol) and Kestrel settings, which the save reads.
    /// </summary>
    public class LdapServiceSaveGeneralConfigValidator : AbstractValidator<LdapServiceGeneralConfigDto>
    {
        public LdapServiceSaveGeneralConfigValidator()
        {
            Include(new JalderenConnectionValidator());

            // Cascade Stop skips the protocol test when the host is empty, so Contains never sees
            // null; the test matches the protocol text anywhere in the value.
            RuleFor(x => x.LdapServiceHost).Cascade(CascadeMode.Stop)
                .NotEmpty().WithErrorCode("400").WithMessage("LdapServiceHost required")
                .Must(x => x.Contains("http://") || x.Contains("https://"))
                .WithErrorCode("400").WithMessage("Wrong LdapServiceHost URL: missing protocol");

            RuleFor(x => x.Kestrel).NotNull().WithErrorCode("400").WithMessage("Kestrel settings required");
            // The When guard avoids reading Port from a null Kestrel, a case the NotNull rule
            // reports; ports 0 and 65536 fail.
            RuleFor(x => x.Kestrel.Port).InclusiveBetween(1, 65535).When(x => x.Kestrel != null)
                .WithErrorCode("400").WithMessage("Wrong service port: it should be between 1 and 65535");
        }

        public bool IsServiceConfigDtoValid(LdapServiceGeneralConfigDto config, out ValidationResult validationResult)
        {
            validationResult = config == null
                ? new ValidationResult(new[] { new ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" } })
                : Validate(config);
            return validationResult.IsValid;
        }
    }
}
