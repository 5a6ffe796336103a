using System.Net.Mail;
using FluentValidation;
using BravaTia.Ldap.Models.DTOs.Configs;

namespace BravaTia.Ldap.Service.Validators.Config
{
    /// <summary>
    /// Enabled notifications need at least one recipient; every recipient must be an email address.
    /// </summary>
    public class NotificationConfigDtoValidator : AbstractValidator<NotificationsConfigDto>
    {
        public NotificationConfigDtoValidator()
        {
            RuleFor(x => x.NotificationEmails).NotEmpty().When(x => x.NotificationsEnabled)
                .WithErrorCode("400").WithMessage("At least one notification email is required when notifications are enabled");
            RuleForEach(x => x.NotificationEmails).Must(e => MailAddress.TryCreate(e, out _))
                .WithErrorCode("400").WithMessage((_, e) => $"'{e}' is not a valid email address");
        }
    }
}
