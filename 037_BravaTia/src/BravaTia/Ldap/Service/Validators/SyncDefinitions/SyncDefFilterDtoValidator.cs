/*
 * Checks an optional sync definition filter. Each set id (sync definition, domain or agent) must
 * match a stored record, or it fails with a 404 naming that id. Unset ids are skipped, so an empty
 * filter passes. A null model is rejected before any rule runs, and the overloads build a filter
 * from bare ids.
 */
using FluentValidation;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.SyncDefinitions;

public class SyncDefFilterDtoValidator : AbstractValidator<SyncDefFilterDto>
{
    public SyncDefFilterDtoValidator(IDalSyncDef dalSyncDef, IDalDomains dalDomains, IDalAgent dalAgent)
    {
        When(w => w.SyncDefId != null,
            () =>
            {
                // The id rules are independent of each other, so an unknown sync definition
                // together with an unknown agent reports two failures.
                RuleFor(x => x.SyncDefId)
                    .Must(m => dalSyncDef.Any(s => s.SyncDefId == m))
                    .WithErrorCode("404")
                    .WithMessage(x => $"SyncDef {x.SyncDefId} is not found");
            });
        
        When(w => w.DomainId != null,
            () =>
            {
                RuleFor(x => x.DomainId)
                    .Must(m => dalDomains.Any(d => d.DomainId == m))
                    .WithErrorCode("404")
                    .WithMessage(x => $"Domain {x.DomainId} is not found");
            });
        
        When(w => w.AgentId != null,
            () =>
            {
                RuleFor(x => x.AgentId)
                    .Must(m => dalAgent.Any(a => a.AgentId == m))
                    .WithErrorCode("404")
                    .WithMessage(x => $"Agent {x.AgentId} is not found");
            });
    }

    protected override bool PreValidate(ValidationContext<SyncDefFilterDto> context,
        FluentValidation.Results.ValidationResult result)
    {
        // Returning false stops every rule. The failure has an empty property name because it
        // concerns the whole model.
        if (context.InstanceToValidate != null) return true;
        
        result.Errors.Add(new FluentValidation.Results.ValidationFailure(string.Empty,
            "Please ensure a model was supplied.")
        { ErrorCode = "400" });
        return false;
    }

    public bool IsSyncDefFilterValid(SyncDefFilterDto syncDefFilter, 
        out FluentValidation.Results.ValidationResult validationResult)
    {
        validationResult = Validate(syncDefFilter);
        return validationResult.IsValid;
    }
    
    public bool IsSyncDefFilterValid(int syncDefId, 
        out FluentValidation.Results.ValidationResult validationResult)
    {
        // Only SyncDefId is set, so the domain and agent rules are skipped.
        validationResult = Validate(new SyncDefFilterDto{ SyncDefId = syncDefId});
        return validationResult.IsValid;
    }
    
    public bool IsSyncDefFilterValid(int syncDefId, int agentId,
        out FluentValidation.Results.ValidationResult validationResult)
    {
        // Domain stays unset, so only the sync definition and agent are checked. For example,
        // missing ids 5 and 9 each give their own 404.
        validationResult = Validate(new SyncDefFilterDto{ SyncDefId = syncDefId, AgentId = agentId});
        return validationResult.IsValid;
    }
}
