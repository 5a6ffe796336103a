/*
 * Validates an LDAP check request: the domain and the agent must be given and must exist through
 * the DAL lookups, and an empty LdapPath is allowed only for domains of four listed server types.
 * Missing or malformed input fails with code "400" and ids that are not found fail with "404", the
 * same string codes that LdapCheckResponseValidator parses back. A null request gets a single
 * "400" failure from PreValidate and no rules run.
 */
using FluentValidation;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators
{
    public class LdapCheckValidator : AbstractValidator<LdapCheck>
    {
        public LdapCheckValidator(IDalAgent dalAgent, IDalDomains dalDomains)
        {
            RuleFor(x => x.Domain).Cascade(CascadeMode.Stop)
                .Must(x => x.DomainId != 0)
                .WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
                .WithMessage("Domain is required")
                .MustAsync(async (m, cancellation) => {
                    var valid = m.DomainId > 0;
                    if (valid)
                        valid = await dalDomains.GetDomainAsync(m.DomainId) != null;
                    return valid;
                })
                .WithErrorCode(((int)System.Net.HttpStatusCode.NotFound) + "")
                .WithMessage(x => $"Domain {x.Domain.DomainId} is not found");

            RuleFor(x => x.AgentId).Cascade(CascadeMode.Stop)
                .Must(x => x != 0)
                .WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
                .WithMessage("Agent is required")
                .MustAsync(async (m, cancellation) => {
                    var valid = m > 0;
                    if (valid)
                        valid = await dalAgent.GetAgentAsync(m) != null;
                    return valid;
                })
                .WithErrorCode(((int)System.Net.HttpStatusCode.NotFound) + "")
                .WithMessage(x => $"Agent {x.AgentId} is not found");

            // This is a separate rule from the domain chain above, so it still runs when those
            // checks failed. A domain of any other server type, or an unknown domain id, fails
            // here with 400.
            When(w => w.LdapPath.IsNullOrEmpty(), () => {
                RuleFor(x => x.Domain)
                .Must(m => dalDomains.Any(d => d.DomainId == m.DomainId && (d.Type == LdapServerType.OpenLdapTest || d.Type == LdapServerType.SunOneDirectory
                || d.Type == LdapServerType.OpenDjDirectory || d.Type == LdapServerType.ApacheDS)))
                .WithErrorCode(((int)System.Net.HttpStatusCode.BadRequest) + "")
                .WithMessage("LdapPath is required");
            });
        }

        protected override bool PreValidate(ValidationContext<LdapCheck> context, FluentValidation.Results.ValidationResult result)
        {
            if (context.InstanceToValidate != null)
                return true;

            result.Errors.Add(new FluentValidation.Results.ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = ((int)System.Net.HttpStatusCode.BadRequest) + "" });
            return false;
        }
    }
}
