/*
 * Validates the LDAP entity list filter before it is used. Domain, agent and sync ids are
 * optional, but a supplied id must exist in its DAL source, or the result is a 404. Type and
 * ShowFilter must be defined enum values, and SyncDateFrom may not be DateTime.MinValue; these
 * fail with 400. A null model is rejected in PreValidate, and IsDtoValid returns the result
 * through its out parameter.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Request;
using System;

namespace BravaTia.Ldap.Service.Validators.LdapEntities
{
    public class LdapEntitiesRequestFilterDtoValidator : AbstractValidator<LdapEntitiesRequestFilter>
    {
        public LdapEntitiesRequestFilterDtoValidator(IDalSyncDef dalSyncDef, IDalAgent dalAgent, IDalDomains dalDomains)
        {
            // A null DomainId skips the lookup entirely, so absent filters cost no query.
            When(w => w.DomainId.HasValue, () =>
            {
                RuleFor(x => x.DomainId).Must(m => dalDomains.Any(d => d.DomainId == m)).WithErrorCode("404")
                    .WithMessage(x => $"Domain {x.DomainId} is not found");
            });

            When(w => w.AgentId.HasValue, () =>
            {
                RuleFor(x => x.AgentId).Must(m => dalAgent.Any(a => a.AgentId == m)).WithErrorCode("404")
                       .WithMessage(x => $"Agent {x.AgentId} is not found");
            });

            When(w => w.SyncId.HasValue, () =>
            {
                RuleFor(x => x.SyncId).Must(m => dalSyncDef.Any(s => s.SyncDefId == m)).WithErrorCode("404")
                       .WithMessage(x => $"SyncDef {x.SyncId} is not found");
            });

            // IsInEnum rejects integers cast to the enum that match no defined member.
            RuleFor(x => x.Type).IsInEnum().WithErrorCode("400").WithMessage("Wrong type value");
            RuleFor(x => x.ShowFilter).IsInEnum().WithErrorCode("400").WithMessage("Wrong Show Filter type");
            When(w => w.SyncDateFrom.HasValue, () =>
            {
                // x.Value is read only inside this When, so the date is known to be present.
                RuleFor(x => x.SyncDateFrom).Must(x => x.Value != DateTime.MinValue).WithErrorCode("400").WithMessage("Wrong format of SyncDateFrom");
            });
        }

        /// <summary>
        /// This runs before any rule, and returning false stops them all, so no rule lambda reads a
        /// null model.
        /// </summary>
        protected override bool PreValidate(ValidationContext<LdapEntitiesRequestFilter> context, ValidationResult result)
        {
            if (context.InstanceToValidate != null)
                return true;

            // The empty property name marks the failure as belonging to the whole model.
            result.Errors.Add(new ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" });
            return false;
        }

        public bool IsDtoValid(LdapEntitiesRequestFilter dto, out ValidationResult validationResult)
        {
            validationResult = this.Validate(dto);

            return validationResult.IsValid;
        }
    }
}
