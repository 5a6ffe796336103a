/*
 * Validates a bare integer agent ID by requiring some stored agent with that exact ID, failing
 * with code 404 otherwise. Unlike AgentValidator, it does not check that the ID is positive or
 * that the agent is enabled.
 */
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Agents
{
	public class GetAgentValidator : AbstractValidator<int>
	{
		public GetAgentValidator(IDalAgent dalAgent)
		{
			RuleFor(x => x).Must(m =>
			{
				if (!dalAgent.Any(a => a.AgentId == m))
					return false;

				return true;
			}).WithErrorCode("404").WithMessage(m => $"Agent with Id {m} was not found.");
		}

		public bool IsAgentIdValid(int agentId, out ValidationResult validationResult)
		{
			validationResult = Validate(agentId);

			return validationResult.IsValid;
		}
	}
}
