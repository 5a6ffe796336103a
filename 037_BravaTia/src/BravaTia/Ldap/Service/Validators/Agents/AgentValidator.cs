/*
 * Checks an agent ID against the data layer in two stages: the ID must be positive and an agent
 * record must exist (code 404), and then that agent's status must not be Disabled (code 409).
 * IsAgentValidAsync wraps a bare ID in a config object so these rules can run on it.
 * IsDeleteAgentActionValid uses IsAgentValidAsync for the agent being deleted and for an optional
 * replacement, where 0 means no replacement. PreValidate rejects a null model with code 400 before
 * any rule runs.
 */
using System;
using FluentValidation;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Config;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Agents
{
	public class AgentValidator : AbstractValidator<LdapAgentConfig>
	{
		public AgentValidator(IDalAgent dalAgent)
		{
			// Cascade(CascadeMode.Stop) ends the chain at the first failure, so a missing or
			// non-positive ID reports only the 404, and the status check never reads a null agent.
			RuleFor(x => x.AgentId).Cascade(CascadeMode.Stop)
				.MustAsync(async (m, cancellation) =>
				{
					// Check is greater than 0
					if (m <= 0)
						return false;
					
					// check the agent exists
					var agent = await dalAgent.GetAgentAsync(m);
					if (agent == null)
						return false;
					
					return true;
				}).WithErrorCode("404").WithMessage(x => $"Agent {x.AgentId} is not found")
				.MustAsync(async (m, cancellation) =>
				{
					// last rule verified agent with Id m exists
					var agent = await dalAgent.GetAgentAsync(m);
					return agent.Status != AgentStatus.Disabled;
				}).WithErrorCode("409").WithMessage(x => $"Agent {x.AgentId} is in the disabled state");

		}

		public async Task<ValidationResult> IsAgentValidAsync(int agentId)
		{
			return await base.ValidateAsync(new LdapAgentConfig { AgentId = agentId });
		}

		public async Task<ValidationResult> IsDeleteAgentActionValid(int agentIdToDelete, int newAgentId)
		{
			ValidationResult validationResult;

			// same agent id validation
			if(newAgentId != 0 && agentIdToDelete == newAgentId)
			{
				validationResult = new ValidationResult { Errors = { new ValidationFailure("newAgentId", "New agent ID can't be the same as deleted agent ID") } };
				return validationResult;
			}

			// validation of deleted agent id
			validationResult = await IsAgentValidAsync(agentIdToDelete);
			if (!validationResult.IsValid)
				return validationResult;

			// validation of new target agent id if not passed id 0
			validationResult = await IsAgentValidAsync(newAgentId);
			// The check still runs for 0 and fails the m <= 0 test, but that result is ignored. So
			// deleting agent 5 with newAgentId 0 passes if agent 5 exists and is enabled.
			if (newAgentId != 0 && !validationResult.IsValid)
				return validationResult;

			return new ValidationResult();
		}

		protected override bool PreValidate(ValidationContext<LdapAgentConfig> context, ValidationResult result)
		{
			if (context.InstanceToValidate == null)
			{
				result.Errors.Add(new ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" });
				return false;
			}

			return true;
		}
	}
}
