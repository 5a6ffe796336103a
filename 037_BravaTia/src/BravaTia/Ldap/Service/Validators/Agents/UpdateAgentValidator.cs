/*
 * Validates a partial agent update against stored agents reached through IDalAgent. The agent ID
 * must be set and must match a stored agent, while other fields are checked only when supplied:
 * name uniqueness, status value, a move to Maintain, request interval and log level.
 * IsUpdateAgentValid copies the given ID onto the config before validating, and PreValidate turns
 * a null model into one failure.
 */
using FluentValidation;
using FluentValidation.Results;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using System.Linq;

namespace BravaTia.Ldap.Service.Validators.Agents;

public class UpdateAgentValidator : AbstractValidator<BaseLdapAgentConfig>
{
	public UpdateAgentValidator(IDalAgent dalAgent)
	{
		// DependentRules runs the lookup only if NotEmpty passes, so an AgentId of 0 yields just
		// the 400 failure, not a 404.
		RuleFor(x => x.AgentId).NotEmpty().WithMessage("Agent ID is required.").WithErrorCode("400")
			.DependentRules(delegate
			{
				RuleFor(x => x.AgentId).Must((int m) => dalAgent.Any((LdapAgentConfig a) => a.AgentId == m)).WithMessage((BaseLdapAgentConfig x) => $"Agent {x.AgentId} is not found").WithErrorCode("404");
			});
		When((BaseLdapAgentConfig w) => !string.IsNullOrEmpty(w.AgentName), delegate
		{
			// Names are compared after ToLower and the agent being updated is left out, so
			// renaming agent 3 from Alpha to ALPHA passes, while a clash with another agent's
			// alpha fails.
			RuleFor((BaseLdapAgentConfig x) => new
			{
				AgentName = x.AgentName,
				AgentId = x.AgentId
			}).Must(m => !dalAgent.Any((LdapAgentConfig a) => a.AgentId != m.AgentId && a.AgentName.ToLower() == m.AgentName.ToLower())).WithMessage("Agent name already exists").WithErrorCode("409");
		});
		When((BaseLdapAgentConfig w) => w.Status.HasValue, delegate
		{
			RuleFor((BaseLdapAgentConfig x) => x.Status).IsInEnum().WithMessage((BaseLdapAgentConfig x) => $"Agent status {x.Status} is invalid")
				.WithErrorCode("400");
			RuleFor((BaseLdapAgentConfig x) => x.Status).NotEqual(AgentStatus.NA).WithMessage((BaseLdapAgentConfig x) => $"Agent status {x.Status} is invalid")
				.WithErrorCode("400");
		});
		// Maintain is refused when the stored agent with this ID is Active, Disconnected or Error.
		When((BaseLdapAgentConfig w) => w.Status.HasValue && w.Status == AgentStatus.Maintain, delegate
		{
			RuleFor((BaseLdapAgentConfig x) => new
			{
				Status = x.Status,
				AgentId = x.AgentId
			}).Must(m => !dalAgent.Any((LdapAgentConfig a) => a.AgentId == m.AgentId && (a.Status == AgentStatus.Active || a.Status == AgentStatus.Disconnected || a.Status == AgentStatus.Error)))
				.WithMessage((BaseLdapAgentConfig x) => $"Agent status {x.Status} is invalid")
				.WithErrorCode("400");
		});
		// Zero skips both bounds; 4 fails, 5 and 300 pass, 301 fails.
		When((BaseLdapAgentConfig w) => w.RequestIntervalSec != 0, delegate
		{
			RuleFor((BaseLdapAgentConfig x) => x.RequestIntervalSec).GreaterThanOrEqualTo(5).WithMessage("Request Interval Sec should be between 5 - 300 seconds.")
				.WithErrorCode("400");
			RuleFor((BaseLdapAgentConfig x) => x.RequestIntervalSec).LessThanOrEqualTo(300).WithMessage("Request Interval Sec should be between 5 - 300 seconds.")
				.WithErrorCode("400");
		});
		When((BaseLdapAgentConfig w) => !string.IsNullOrEmpty(w.LogLevel), delegate
		{
			// The match is case-sensitive, so "info" fails.
			RuleFor((BaseLdapAgentConfig x) => x.LogLevel).Must((string m) => new string[7] { "Trace", "Debug", "Info", "Warn", "Error", "Fatal", "Off" }.Contains(m)).WithMessage("Log level must be one of the following - Trace / Debug / Info / Warn / Error / Fatal / Off").WithErrorCode("400");
		});
	}

	public bool IsUpdateAgentValid(BaseLdapAgentConfig config, int agentId, out ValidationResult validationResult)
	{
		// This changes the caller's config, so its AgentId stays set to the given ID afterwards.
		config.AgentId = agentId;
		validationResult = Validate(config);
		return validationResult.IsValid;
	}

	protected override bool PreValidate(ValidationContext<BaseLdapAgentConfig> context, ValidationResult result)
	{
		// Returning false stops the rules, leaving only this failure.
		if (context.InstanceToValidate == null)
		{
			result.Errors.Add(new ValidationFailure("", "Please ensure a model was supplied.")
			{
				ErrorCode = "400"
			});
			return false;
		}
		return true;
	}
}
