/*
 * Validates a release-license request: all four fields must be non-empty, the requestor must be
 * allowed to send a request now, and the target username must resolve to a user id.
 */
using BravaTia.Shared.DI;
using FluentValidation;
using BravaTia.Shared.Models;

namespace BravaTia.EUS.Services.Validators
{
    public class ReleaseLicenseRequestValidator : ValidatorBase.ValidatorBase<ReleaseLicenseRequest>
    {
        public ReleaseLicenseRequestValidator(IReleaseLicenseRequestsDataService releaseLicenseRequestsDataService, IUserService userService)
        {
            RuleFor(request => request.ProductName).NotEmpty();
            
            RuleFor(request => request.FeatureName).NotEmpty();

            RuleFor(request => request.UsernameToReleaseLicense).NotEmpty();
            
            RuleFor(request => request.RequestorUsername).NotEmpty();

            // Each RuleFor is a separate chain, so an empty requestor name still reaches this
            // check, which blocks on the async data service.
            RuleFor(request => request.RequestorUsername)
                .Must(username => releaseLicenseRequestsDataService.CanSendRequest(username).GetAwaiter().GetResult())
                .WithMessage("You've sent a release license request recently. Try again later");
            
            // A null user id fails the rule, and the message names the username that was looked
            // up.
            RuleFor(request => request.UsernameToReleaseLicense)
                .Must(username => userService.GetUserId(username).GetAwaiter().GetResult()!=null)
                .WithMessage(request=> "There is no user for the provided username " + request.UsernameToReleaseLicense);
        }
    }
}
