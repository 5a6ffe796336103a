/*
 * Validates the default ArcGIS level location in an admin settings request, with a rule that
 * depends on whether users are barred from changing the level. In both cases a value that is
 * present must be a defined ArcGisLevelLocationType member.
 */
using FluentValidation;
using BravaTia.Shared.Models.Config.Requests;

namespace BravaTia.EUS.Services.Validators
{
    public class AdminArcGisLevelSettingsRequestValidaotr :  ValidatorBase.ValidatorBase<AdminArcGisLevelSettingsRequest>
    {
        public AdminArcGisLevelSettingsRequestValidaotr()
        {
            // When users may change the level, the default is optional, so null passes.
            When(x => !x.ProhibitUsersFromChangingArcGisLevel, () =>
            {
                RuleFor(x => x.DefaultArcGisLevelLocation)
                    .Must(x => x is null || Enum.IsDefined(typeof(Shared.Enums.ArcGisLevelLocationType), x))
                    .WithErrorCode("400")
                    .WithMessage("Provided ArcGIS level location is invalid");
            });

            When(x => x.ProhibitUsersFromChangingArcGisLevel, () =>
            {
                // When users are locked out, a default is required, and Stop keeps the enum check
                // from running on a null value.
                RuleFor(x => x.DefaultArcGisLevelLocation)
                    .Cascade(CascadeMode.Stop)
                    .NotNull()
                    .Must(x => Enum.IsDefined(typeof(Shared.Enums.ArcGisLevelLocationType), x))
                    .WithErrorCode("400")
                    .WithMessage("Provided ArcGIS level location is invalid");
            });
        }
    }
}
