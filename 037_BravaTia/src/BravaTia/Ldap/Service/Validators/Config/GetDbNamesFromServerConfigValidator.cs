/*
 * Checks a database config before database names are listed from a server. DbType must be
 * non-zero, a defined DataBaseType member and not FireBird, and only when all three pass are the
 * server, user and password checks added. User and password are not required for
 * Windows-authenticated SQL Server. IsDtoValid runs the rules synchronously and hands back the
 * full result through its out parameter.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Service.Validators.Config
{
    public class GetDbNamesFromServerConfigValidator : AbstractValidator<LdapServiceDbConfigDto>
    {
        public GetDbNamesFromServerConfigValidator()
        {
            // Cascade Stop reports only the first failing DbType check, so an undefined value
            // gives "Wrong DbType" alone, and DependentRules then add no further errors.
            RuleFor(x => x.DbType).Cascade(CascadeMode.Stop).NotEmpty().WithErrorCode("400")
                .WithMessage("DbType required").Must(m => Enum.IsDefined(typeof(DataBaseType), m))
                .WithErrorCode("400")
                .WithMessage("Wrong DbType").Must(m => m != DataBaseType.FireBird).WithErrorCode("400")
                .WithMessage("Cannot get Database names for Firebird Database.")
                .DependentRules(() =>
                {
                    RuleFor(x => x.DbServer).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbServer is required");
                    When(w => w.DbType != DataBaseType.MsSqlWindowsAuth, () =>
                    {
                        RuleFor(x => x.DbUser).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbUser is required");
                    });
                    When(w => w.DbType != DataBaseType.MsSqlWindowsAuth, () =>
                    {
                        RuleFor(x => x.DbPassword).Must(x => !string.IsNullOrEmpty(x)).WithErrorCode("400").WithMessage("DbPassword is required");
                    });
                });
        }
        public bool IsDtoValid(LdapServiceDbConfigDto config, out ValidationResult validationResult)
        {
            validationResult = Validate(config);
            return validationResult.IsValid;
        }
    }

}
