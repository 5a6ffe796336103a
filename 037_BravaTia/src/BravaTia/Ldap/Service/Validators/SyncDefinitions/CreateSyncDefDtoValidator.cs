/*
 * Validates a request to create an LDAP sync definition: required fields, enum ranges, cycle
 * timing, and lookups that the referenced domain and agent exist, that the agent's status allows
 * creation, and that the name is unused. The lookups go through the data-access interfaces passed
 * to the constructor and run during each validation. Each failure carries a message and a string
 * error code of "400", "404" or "409". A null model is rejected in PreValidate before any rule
 * runs, and IsCreateSyncDtoValid wraps Validate to return both the result and a boolean.
 */
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Linq;

namespace BravaTia.Ldap.Service.Validators.SyncDefinitions
{
    public class CreateSyncDefDtoValidator : AbstractValidator<CreateSyncDefDto>
    {
        public CreateSyncDefDtoValidator(IDalSyncDef dalSyncDef, IDalDomains dalDomains, IDalAgent dalAgent)
        {
            // Cascade stop means an empty DomainId reports only the 400 error, and the domain
            // lookup is skipped.
            RuleFor(x => x.DomainId)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                    .WithMessage("Domain is required")
                        .WithErrorCode("400")
                .Must(m => dalDomains.Any(d => d.DomainId == m))
                    .WithMessage(x => $"Domain {x.DomainId} is not found")
                        .WithErrorCode("404");

            // The checks run in order: present, existing, then not in status New,
            // WaitingForApproval or Disabled. The status check alone would pass for an unknown
            // agent, but the existence check has already stopped that case.
            RuleFor(x => x.AgentId)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                    .WithMessage("Agent is required")
                        .WithErrorCode("400")
                .Must(m => dalAgent.Any(a => a.AgentId == m))
                    .WithMessage(x => $"Agent {x.AgentId} is not found")
                        .WithErrorCode("404")
                .Must(m => !dalAgent.Any(a => a.AgentId == m
                                              && (a.Status == AgentStatus.New || a.Status == AgentStatus.WaitingForApproval || a.Status == AgentStatus.Disabled)))

                    .WithMessage(x => $"Creating sync definition is not allowed for agents in status New/WaitingForApproval/Disabled")
                        .WithErrorCode("400");

            // The duplicate check compares lowercased names, so "Sync1" collides with an existing
            // "sync1" and gives 409. Cascade stop keeps a null or empty name away from ToLower.
            RuleFor(x => x.Name)
                .Cascade(CascadeMode.Stop)
                .NotEmpty()
                    .WithMessage("SyncDef name required")
                        .WithErrorCode("400")
                .MaximumLength(50)
                    .WithMessage("Sync name cannot be longer than 50 characters.")
                        .WithErrorCode("400")
                .Must(m => !dalSyncDef.Any(d => d.Name.ToLower() == m.ToLower()))
                    .WithMessage(x => "Sync name '" + x.Name + "' already exists")
                        .WithErrorCode("409");


            RuleFor(x => x.ObjectMembershipFilter)
                .IsInEnum()
                    .WithMessage(x => $"Sync ObjectMembershipFilter {x.ObjectMembershipFilter} is invalid")
                        .WithErrorCode("400");

            RuleFor(x => x.ObjectsTypeToSync)
                .IsInEnum()
                    .WithMessage(x => $"Sync ObjectsTypeToSync {x.ObjectsTypeToSync} is invalid")
                        .WithErrorCode("400");

            // The raw SyncType is cast to LdapSyncType so that IsInEnum can check it against that
            // enum's defined values. The message shows the raw value.
            RuleFor(x => (LdapSyncType)x.SyncType)
                .IsInEnum()
                    .WithMessage(x => $"Sync Type value ({x.SyncType}) is invalid.")
                        .WithErrorCode("400");

            // ObjectNameAttribute is required only when users are synced.
            When(w => w.ObjectsTypeToSync == ActiveObjectType.User, () =>
            {
                RuleFor(x => x.ObjectNameAttribute)
                    .NotEmpty()
                        .WithMessage("ObjectNameAttribute is required")
                           .WithErrorCode("400");
            });

            // Each interval's hours and minutes are joined as "h:m" and parsed, so 9 and 30 give
            // "9:30", which passes, while 25 and 0 fail.
            RuleFor(x => x.Cycle)
                .Cascade(CascadeMode.Stop)
                .NotNull()
                    .WithMessage("Cycle is required")
                        .WithErrorCode("400")
                .Must(m => m.Intervals.All(i => DateTime.TryParse($"{i.StartTimeHours}:{i.StartTimeMinutes}", out _)))
                    .WithMessage("Agent Cycle intervals contain an invalid value")
                        .WithErrorCode("400")

                .DependentRules(() =>
                {
                    // Dependent rules run only after Cycle is non-null and its times are valid, so
                    // reading Cycle.Type here cannot hit a null.
                    When(w => w.Cycle.Type == SyncCycleType.Weekly, () =>
                    {
                        // Weekdays must be 1 through 7.
                        RuleFor(x => x.Cycle)
                         .Must(m => m.Intervals.All(i => i.WeekDay > 0 && i.WeekDay < 8))
                              .WithMessage("Agent Cycle intervals contain an invalid value")
                                .WithErrorCode("400");
                    });

                    When(w => w.Cycle.Type == SyncCycleType.Interval, () =>
                    {
                        // Interval lengths must be 1 through 720 hours.
                        RuleFor(x => x.Cycle)
                        .Must(m => m.Intervals.All(i => i.IntervalHours > 0 && i.IntervalHours < 721))
                            .WithMessage("Agent Cycle's intervals contain invalid value")
                                .WithErrorCode("400");
                    });
                });


        }

        /// <summary>
        /// Returning false skips every rule and leaves one failure with an empty property name.
        /// </summary>
        protected override bool PreValidate(ValidationContext<CreateSyncDefDto> context, FluentValidation.Results.ValidationResult result)
        {
            if (context.InstanceToValidate == null)
            {
                result.Errors.Add(new FluentValidation.Results.ValidationFailure("", "Please ensure a model was supplied.") { ErrorCode = "400" });
                return false;
            }

            return true;
        }

        /// <summary>
        /// The out result holds every failure for the caller to report, and the return value equals
        /// its IsValid.
        /// </summary>
        public bool IsCreateSyncDtoValid(CreateSyncDefDto syncDefDto, out FluentValidation.Results.ValidationResult validationResult)
        {
            validationResult = Validate(syncDefDto);

            return validationResult.IsValid;
        }
    }
}
