/*
 * Validates a partial update request for a sync definition with FluentValidation, checking each
 * optional field only when the request sets it (a nonzero id, a non-null value or a non-empty
 * name). Existence and status checks query the three data-access interfaces passed to the
 * constructor, and each failure carries an HTTP-like error code of 400, 404 or 409. Callers go
 * through IsUpdateSyncDefDtoValidAsync, and PreValidate stops the run before any rule sees a null
 * model.
 */
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Models.Enum;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Validators.SyncDefinitions
{
    public class UpdateSyncValidator : AbstractValidator<UpdateSyncDefDto>
    {
        public UpdateSyncValidator(IDalSyncDef dalSyncDef, 
            IDalDomains dalDomains, 
            IDalAgent dalAgent)
        {
            // With CascadeMode.Stop the lookup runs only after NotEmpty passes, so an empty id
            // yields just the 400 message and not a 404 as well.
            RuleFor(x => x.SyncDefId)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("SyncDefId required").WithErrorCode("400")
                .Must(m => dalSyncDef.Any(s => s.SyncDefId == m)).WithMessage(x => $"SyncDef {x.SyncDefId} is not found").WithErrorCode("404");

            // A DomainId of 0 means the domain is not being changed, so none of the domain rules
            // run.
            When(w => w.DomainId != 0, () =>
            {
                RuleFor(x => x.DomainId)
                .Must(m => dalDomains.Any(d => d.DomainId == m)).WithMessage(x => $"Domain {x.DomainId} is not found").WithErrorCode("404")
                .DependentRules(() =>
                {
                    // The anonymous object lets one rule see both ids, and Stop makes sure
                    // GetSyncDefById is awaited only for a SyncDef id that exists.
                    RuleFor(x => new { x.DomainId, x.SyncDefId })
                    .Cascade(CascadeMode.Stop)
                    .Must(m => dalSyncDef.Any(s => s.SyncDefId == m.SyncDefId)).WithMessage(x => $"SyncDef {x.SyncDefId} is not found while updating domain").WithErrorCode("404")
                    .MustAsync(async (m, cancellation) =>
                    {
                        var syncDef = await dalSyncDef.GetSyncDefById(m.SyncDefId);
                        // A SyncDef with no agent may always change domain; otherwise its agent
                        // must not be New, WaitingForApproval or Disabled (as the message says).
                        var isAgentOkay = syncDef.Agent == null ||
                                    dalAgent.Any(a => a.AgentId == syncDef.Agent.AgentId
                                    && !(a.Status == AgentStatus.New || a.Status == AgentStatus.WaitingForApproval || a.Status == AgentStatus.Disabled));

                        return isAgentOkay;
                    }).WithMessage(x => $"Can't change domain of SyncDef for agents in status New/WaitingForApproval/Disabled").WithErrorCode("400");
                });
            });
            
            // An AgentId of 0 means no reassignment. Under Stop an unknown agent gives only the
            // 404, while an existing agent in New, WaitingForApproval or Disabled fails the second
            // Must with 400.
            When(w => w.AgentId != 0, () =>
            {
                RuleFor(x => x.AgentId)
                .Cascade(CascadeMode.Stop)
                .Must(m => dalAgent.Any(a => a.AgentId == m)).WithMessage(x => $"Agent {x.AgentId} is not found").WithErrorCode("404")
                .Must(m => dalAgent.Any(a => a.AgentId == m
                         && !(a.Status == AgentStatus.New || a.Status == AgentStatus.WaitingForApproval || a.Status == AgentStatus.Disabled))).WithMessage(x => $"SyncDef can't be assigned to agent in status New/WaitingForApproval/Disabled").WithErrorCode("400");
            });

            When(w => w.ObjectMembershipFilter != null, () =>
            {
                   // Enum.IsDefined passes only values matching a declared member, so a number
                   // outside the declared values fails with 400.
                   RuleFor(x => x.ObjectMembershipFilter)
                   .Must(x => Enum.IsDefined(typeof(LdapSyncObjectMembership), x)).WithMessage(x => $"Sync ObjectMembershipFilter {x.ObjectMembershipFilter} is invalid")
                   .WithErrorCode("400");
            });

            When(w => w.ObjectsTypeToSync != null, () =>
            {
                RuleFor(x => x.ObjectsTypeToSync)
                .Must(x => Enum.IsDefined(typeof(ActiveObjectType), x)).WithMessage(x => $"Sync ObjectsTypeToSync {x.ObjectsTypeToSync} is invalid")
                .WithErrorCode("400");
            });

            When(w => !string.IsNullOrEmpty(w.Name), () =>
            {
                // Length is checked first; the uniqueness query runs only for names of at most 50
                // characters.
                RuleFor(x => x.Name).MaximumLength(50).WithMessage("Sync name cannot be longer than 50 characters.").WithErrorCode("400")
                    .DependentRules(()=>
                    {
                         // Names are compared lowercased against every other SyncDef while the one
                         // being updated is excluded, so re-casing its own name passes but
                         // "Nightly" clashes with another definition named "nightly" (409).
                         RuleFor(x => new { x.Name, x.SyncDefId })
                        .Must(m => !dalSyncDef.Any(d => d.SyncDefId != m.SyncDefId && d.Name.ToLower() == m.Name.ToLower())).WithMessage(x => $"Sync name '{x.Name}' already exists").WithErrorCode("409");
                    });
            });

            When(w => w.SyncType != null, () => // This is a nullable enum, so we need to make sure there is a value otherwise casting to enum will fail
            {
                RuleFor(x => (LdapSyncType)x.SyncType)
                .IsInEnum().WithMessage(m => $"Sync Type value ({m.SyncType}) is invalid.").WithErrorCode("400");
            });

            When(w => w.Cycle != null, () =>
            {
                RuleFor(x => x.Cycle)
                .Must(m => m.Intervals.All(i => DateTime.TryParse($"{i.StartTimeHours}:{i.StartTimeMinutes}", out _)))
                .WithMessage("Agent Cycle intervals contain an invalid value").WithErrorCode("400")
                .DependentRules(() =>
                {
                    // These type-specific checks run only after every interval's time parses;
                    // WeekDay must be 1 through 7.
                    When(w => w.Cycle.Type == SyncCycleType.WeekDay, () =>
                    {
                        RuleFor(x => x.Cycle)
                       .Must(m => m.Intervals.All(i => i.WeekDay > 0 && i.WeekDay < 8))
                       .WithMessage("Agent Cycle intervals contain an invalid value").WithErrorCode("400");
                    });
                    
                    When(w => w.Cycle.Type == SyncCycleType.Hourly, () =>
                    {
                        // Hourly intervals must be between 1 and 720 hours inclusive.
                        RuleFor(x => x.Cycle)
                       .Must(m => m.Intervals.All(i => i.IntervalHours > 0 && i.IntervalHours < 721))
                       .WithMessage("Agent Cycle's intervals contain invalid value").WithErrorCode("400");
                    });
                });
            });
        }

        /// <summary>
        /// Returning false ends validation with the single 400 error, which has an empty property
        /// name, so no rule dereferences a null model.
        /// </summary>
        protected override bool PreValidate(ValidationContext<UpdateSyncDefDto> context, FluentValidation.Results.ValidationResult result)
        {
            if (context.InstanceToValidate == null)
            {
                result.Errors.Add(new FluentValidation.Results.ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" });
                return false;
            }
            return true;
        }

        public async Task<FluentValidation.Results.ValidationResult> IsUpdateSyncDefDtoValidAsync(UpdateSyncDefDto syncDefDto)
        {
            // ValidateAsync is used so the MustAsync domain rule is awaited along with the
            // synchronous ones.
            return await ValidateAsync(syncDefDto);
        }
    }
}
