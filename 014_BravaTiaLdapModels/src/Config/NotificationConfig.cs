/*
 * A switch for notifications plus the list of email addresses that receive them.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Config
{
    public class NotificationConfig
    {
        public bool NotificationsEnabled { get; set; }
        public IList<string> NotificationEmails { get; set; }
    }
}
