/*
 * Checks a license usage request in two steps: a FeatureId must be given, and usage for named-user
 * licenses is rejected unless configuration allows showing it.
 */
using FluentValidation;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Server;
using BravaTia.Shared.Models.Server.Requests;

namespace BravaTia.EUS.Services.Validators
{
    public class LicenseUsageRequestValidator : ValidatorBase.ValidatorBase<LicenseUsageRequest>
    {
        public LicenseUsageRequestValidator(IConfig config, ILicenseRepositoryService licenseRepositoryService)
        {
            // Must takes a synchronous predicate, so the async repository lookup is wrapped in
            // Task.Run and blocked on until it finishes.
            RuleFor(x => x.FeatureId)
                .NotEmpty()
                .WithErrorCode("400")
                .WithMessage("Please provide a FeatureId")
                .Must(featureId => Task.Run(async () =>
                {
                    // If showing named license usage is allowed, we don't need to check anything else
                    if (config.ShowNamedLicenseUsageInformation) return true;

                    var licenses = await licenseRepositoryService.GetLicenseRepositoryAsync(new LicenseRepositoryRequest
                    {
                        FeatureIds = [featureId]
                    });
                    
                    // If no license or no data comes back, the chain yields null, which is not a
                    // named type, so the feature passes.
                    var licenseType = licenses.Data?.Data?.FirstOrDefault()?.LicenseType;
                    // Only the first license's type counts. For example, "NamedUserCasual" gives
                    // false and the disabled-usage message, while any other type gives true.
                    return licenseType is not ("NamedUser" or "NamedUserCasual");
                }).GetAwaiter().GetResult())
                .WithMessage("Show usage information for named user license is disabled");
        }
    }
}
