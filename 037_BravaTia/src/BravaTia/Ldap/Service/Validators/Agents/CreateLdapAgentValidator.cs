/*
 * Validates a new agent's config. The request interval must be 5–300 seconds, the name must not
 * match any stored agent (code 409), and the port must be positive. The host must be a
 * recognizable host name, and the log level must come from a fixed list. The rules are independent
 * with no cascade, so one config can collect several errors, and IsLdapAgentConfigValid returns
 * both the flag and the full result.
 */
using System;
using FluentValidation;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;

namespace BravaTia.Ldap.Service.Validators.Agents
{
	public class CreateLdapAgentValidator : AbstractValidator<LdapAgentConfig>
	{
		public CreateLdapAgentValidator(IDalAgent dalAgent)
		{
			// The bounds are two separate rules that share one message, so an out-of-range value
			// such as 2 or 400 fails only one of them and yields a single error.
			RuleFor(x => x.RequestIntervalSec).LessThanOrEqualTo(300).WithErrorCode("400").WithMessage("Request Interval Sec should be between 5 - 300 seconds.");
			RuleFor(x => x.RequestIntervalSec).GreaterThanOrEqualTo(5).WithErrorCode("400").WithMessage("Request Interval Sec should be between 5 - 300 seconds.");

			RuleFor(x => x.AgentName).Must(m => !dalAgent.Any((a => a.AgentName == m))).WithErrorCode("409").WithMessage("Agent name already exists.");

			RuleFor(x => x.LdapServicePort).GreaterThan(0).WithErrorCode("400").WithMessage("Port must be greater than 0.");
			// Uri.CheckHostName returns Unknown for null, empty or malformed input, so those fail.
			RuleFor(x => x.LdapServiceHost).Must(m => Uri.CheckHostName(m) != UriHostNameType.Unknown).WithErrorCode("400").WithMessage("Please provide a valid Host Name.");

			RuleFor(x => x.LogLevel).Must(m =>
			{
				// Contains uses case-sensitive string equality, so "info" or "INFO" fails.
				var Levels = new string[] { "Trace", "Debug", "Info", "Warn", "Error", "Fatal", "Off" };
				return Levels.Contains(m);
			}).WithErrorCode("400").WithMessage("Log level must be one of the following - Trace / Debug / Info / Warn / Error / Fatal / Off");
		}

		public bool IsLdapAgentConfigValid(LdapAgentConfig config, out FluentValidation.Results.ValidationResult validationResult)
		{
			validationResult = Validate(config);
			return validationResult.IsValid;
		}
	}
}
