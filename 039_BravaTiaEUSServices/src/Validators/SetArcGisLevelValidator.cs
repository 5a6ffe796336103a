/*
 * Forces the requested ArcGIS level to stay at the configured default when not in cloud mode and
 * the administrator prohibits changes.
 */
using FluentValidation;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Services.Validators
{
    public class SetArcGisLevelValidator : ValidatorBase.ValidatorBase<ArcGisItems>
    {
        public SetArcGisLevelValidator(IConfig config)
        {
            When(w => !config.IsCloudMode && config.ProhibitUsersFromChangingArcGisLevel, () =>
            {
                // The enum's name from ToString is compared to the configured string, so the
                // comparison is exact and case-sensitive.
                RuleFor(x => x.LocationType)
                    .Must(x => x.ToString() == config.DefaultArcGisLevelLocation)
                    .WithErrorCode("400")
                    .WithMessage($"Changing ArcGIS level location was prohibited by the administrator");
            });
        }
    }
}
