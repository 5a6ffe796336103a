/*
 * Same shape as NotificationMessageRequest except that addresses form a list, so one subject,
 * message and attachment set targets many recipients in one payload.
 */
using BravaTia.NotificationService.Enums;
using System.Collections.Generic;

namespace BravaTia.NotificationService.Classes
{
    public class NotificationMessagesBatchRequest
    {
        /// <summary>
        /// A list despite the singular name; each entry is one recipient.
        /// </summary>
        public IList<Address> CustomerAddress { get; set; }
        public IList<NotificationScope> Scopes { get; set; }
        public NotificationLevel NotificationLevel { get; set; }

        public bool TemplateSet { get; set; } = false;
        public NotificationApplication Application { get; set; } = NotificationApplication.Custom;
        public string ApplicationName { get; set; }

        public string Subject { get; set; }
        public string Message { get; set; }
        public IList<EmailAttachment> Attachments { get; set; }
    }
}
