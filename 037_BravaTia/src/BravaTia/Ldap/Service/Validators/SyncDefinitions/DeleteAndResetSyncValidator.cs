/*
 * Checks a sync definition id before a delete or reset. The checks run in three stages and stop at
 * the first failure: the id must be non-zero (400), it must match a stored sync definition (404),
 * and it must have no non-delete jobs (409). A single id is checked asynchronously. A list is
 * checked id by id, and every failure is merged into one result.
 */
using System.ComponentModel.DataAnnotations;
using FluentValidation;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Service.Validators.SyncDefinitions;

public class DeleteAndResetSyncValidator : AbstractValidator<int>
{
    public DeleteAndResetSyncValidator(IDalSyncDef dalSyncDef)
    {
        RuleFor(x => x)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithErrorCode("400")
            .WithMessage("SyncDefId is required")
            .Must(m => dalSyncDef.Any(d => d.SyncDefId == m))
            .WithErrorCode("404")
            .WithMessage((_, x) => $"SyncDef {x} is not found")
            .MustAsync(async (m, cancellation) =>
            {
                var hasRunningJobs = await dalSyncDef.SyncHasNonDeleteJobs(m);
                return !hasRunningJobs;
            })
            .WithErrorCode("409")
            .WithMessage((_, x) => $"Cannot perform the action because Sync {x} has running jobs.");
    }


    public async Task<FluentValidation.Results.ValidationResult> IsSyncDefIdValidAsync(int syncDefId)
    {
        return await ValidateAsync(syncDefId);
    }

    public bool AreSyncDefIdsValid(ICollection<int> syncDefIds,
        out FluentValidation.Results.ValidationResult validationResult)
    {
        // An empty list gives one 400 failure rather than a valid result.
        if (syncDefIds.IsNullOrEmpty())
        {
            validationResult = SetValidationResultOnEmptyList();
            return validationResult.IsValid;
        }

        // Each id is validated in turn, waiting for its async result. For example, ids [3, 0] give
        // the 400 failure for 0 plus any failures for 3.
        var validationResults = syncDefIds.Select(id => ValidateAsync(id).GetAwaiter().GetResult()).ToList();

        validationResult =
            new FluentValidation.Results.ValidationResult(validationResults.SelectMany(v => v.Errors));
        return validationResult.IsValid;
    }

    private static FluentValidation.Results.ValidationResult SetValidationResultOnEmptyList()
    {
        return new FluentValidation.Results.ValidationResult
        {
            Errors = new List<FluentValidation.Results.ValidationFailure>
                { new("SyncDefId", "Please provide a list of valid SyncDefIds.") { ErrorCode = "400" } }
        };
    }
}
