/*
 * A notifications switch and the email addresses to notify; the list is null until set.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.DTOs.Configs
{
    public class NotificationsConfigDto
    {
        public bool NotificationsEnabled { get; set; }
        public IList<string> NotificationEmails { get; set; }
    }
}
