/*
 * Decides whether a sync-now request for a sync definition id may proceed. DependentRules chain
 * the checks: zero fails with 400, and an id that matches no definition fails with 404. Only for
 * an existing definition do the two sibling async rules run, one requiring an assigned agent and
 * one requiring no existing jobs. Each fails with 409, and both are reported when both fail.
 */
using FluentValidation;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.SyncDefinition;

using System.Net;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Validators.SyncNow
{
    public class SyncNowValidatorForSyncDef : AbstractValidator<int>
    {
        public SyncNowValidatorForSyncDef(IDalSyncDef dalSyncDef)
        {
            RuleFor(x => x)
                .NotEmpty().WithErrorCode(((int)HttpStatusCode.BadRequest) + "")
                .WithMessage("SyncDefId required")
                .DependentRules(() =>
                {
                    RuleFor(x => x)
                    .Must(m => dalSyncDef.Any(s=>s.SyncDefId == m))
                    .WithErrorCode(((int)HttpStatusCode.NotFound) + "")
                    .WithMessage(x => $"SyncDef {x} is not found")
                    .DependentRules(() =>
                    {
                        RuleFor(x => x)
                        .MustAsync(async (m, cancellation) =>
                        {
                            // Relies on the existence check above having passed, so this lookup is
                            // expected to return a definition.
                            var syncDef = await dalSyncDef.GetSyncDefById(m);
                            return syncDef.Agent != null;
                        })
                        .WithErrorCode(((int)HttpStatusCode.Conflict) + "")
                        .WithMessage(x => $"Sync '{x}' is not assigned to any LdapAgent");

                        RuleFor(x => x)
                        .MustAsync(async (m, cancellation) =>
                        {
                            // HasAnyJobs returning true means jobs already exist, and that blocks
                            // the sync.
                            return !(await dalSyncDef.HasAnyJobs(m));
                        })
                        .WithErrorCode(((int)HttpStatusCode.Conflict) + "")
                        .WithMessage(x => $"Sync definition '{x}' already has running sync job(s).");
                    });
                });
        }

        public async Task<FluentValidation.Results.ValidationResult> IsSyncDefIdValidAsync(int syncDefId)
        {
            return await ValidateAsync(syncDefId);
        }
    }
}
