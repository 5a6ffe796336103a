/*
 * Validates domain ids for deletion: an id must be non-zero, must match a DomainId in the domains
 * data source, and must not belong to a domain whose related syncs have a running job. Single ids
 * go through IsDeleteDomainIdValidAsync. AreDeleteDomainIdsValid checks a list one id at a time,
 * merges all failures and pulls out the ids blocked by running jobs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Domains
{
    public class DeleteLdapDomainValidator    :AbstractValidator<int>
    {
        public DeleteLdapDomainValidator(IDalDomains dalDomains)
        {
            // The existence and running-job rules depend on this one, so a zero id stops at its
            // 400 failure; the two dependent rules do not gate each other, so an unknown id still
            // gets the job query.
            RuleFor(x => x)
                .NotEmpty()
                .WithMessage("Please provide a valid Domain Id.")
                .WithErrorCode("400")
                .DependentRules(() =>
                {
                    RuleFor(x => x)
                        .Must(m => dalDomains.Any(d => d.DomainId == m))
                        .WithMessage(x => $"There is no Domain with {x} Id.")
                        .WithErrorCode("404");

                    RuleFor(x => x)
                        .MustAsync(async (m, cancellation) => !await dalDomains.DomainHasRelatedSyncsWithRunningJobs(m))
                        .WithMessage(x => $"Cannot delete the domain {x} since it's related sync has a running job.")
                        .WithErrorCode("409");
                });
        }
        
        public async Task<ValidationResult> IsDeleteDomainIdValidAsync(int domainId)
        {
            return await ValidateAsync(domainId, CancellationToken.None);
        }

        public bool AreDeleteDomainIdsValid(List<int> domainIds, out ValidationResult validationResult,out ICollection<int> domainIdsWithJobs)
        {
            if (domainIds.IsNullOrEmpty())
            {
                validationResult = SetValidationResultOnEmptyList();
                domainIdsWithJobs = null;
                return validationResult.IsValid;
            }
            
            // Each id is validated on its own and blocked on synchronously, so the async job query
            // runs once per id, one after another.
            var validationResults = domainIds.Select(id => ValidateAsync(id).GetAwaiter().GetResult()).ToList();
            
            validationResult = new ValidationResult(validationResults.SelectMany(d=>d.Errors));
            
            // A 409 failure carries the id as its AttemptedValue, which is unboxed back to int;
            // e.g. ids [3, 0], where domain 3 has a running job, give domainIdsWithJobs [3], a 400
            // failure for 0 and a false return.
            domainIdsWithJobs = validationResult.Errors
                .Where(v => v.ErrorCode == "409")
                .Select(v => (int) v.AttemptedValue)
                .ToList();

            return validationResults.All(d => d.IsValid);
        }

        private static ValidationResult SetValidationResultOnEmptyList()
        {
            return new ValidationResult(new List<ValidationFailure>
            {
                new ValidationFailure("DomainId", "Please provide a list of valid DomainIds")
                {
                    ErrorCode = "400"
                }
            });
        }
    }
}
