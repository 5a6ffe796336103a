/*
 * Checks that an agent ID and a sync definition ID each exist in their data stores, then turns any
 * failures into a GenericResponse. Both rules always run, so a request with two unknown IDs yields
 * two messages.
 */
using System.Linq;
using System.Net;
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Validators
{
    public class AgentSyncDefRunningJobValidator : AbstractValidator<SyncDefRunningJobCheckDto>
    {
        public AgentSyncDefRunningJobValidator(IDalAgent dalAgent, IDalSyncDef dalSyncDef)
        {
            RuleFor(x => x.AgentId)
                .Must(m => dalAgent.Any(a => a.AgentId == m))
                .WithErrorCode("404")
                .WithMessage("There is no Agent with this Id.");

            RuleFor(x => x.SyncDefId)
                .Must(m => dalSyncDef.Any(s => s.SyncDefId == m))
                .WithErrorCode("404")
                .WithMessage("There is no Sync Definition with this Id.");
        }

        /// <summary>
        /// Returns true when both IDs exist. Otherwise it fills errorResponse with every failure
        /// message and a status parsed from the first failure's code. Both rules use "404", which
        /// casts to HttpStatusCode.NotFound; for example, an unknown agent and an unknown sync
        /// definition give two messages and status 404.
        /// </summary>
        public bool IsDtoValid(int agentId, int syncDefId, out GenericResponse errorResponse)
        {
            errorResponse = new GenericResponse();
            var validationResult = Validate(new SyncDefRunningJobCheckDto(agentId, syncDefId));

            if (!validationResult.IsValid)
            {
                errorResponse.ErrorMessages = validationResult.Errors.Select(e => e.ErrorMessage).ToList();
                errorResponse.ErrorStatusCode = (HttpStatusCode)int.Parse(validationResult.Errors.Select(e => e.ErrorCode).First());
            }

            return validationResult.IsValid;
        }
    }
}
