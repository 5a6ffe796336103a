/*
 * Request for one notification to one address, carrying scopes, level, application tag, subject,
 * message and attachments; NotificationClient wraps it in a NotificationRequestsDto and serializes
 * it to JSON.
 */
using BravaTia.NotificationService.Enums;
using System.Collections.Generic;

namespace BravaTia.NotificationService.Classes
{
    public class NotificationMessageRequest
    {
        public Address CustomerAddress { get; set; }
        public IList<NotificationScope> Scopes { get; set; }
        public NotificationLevel NotificationLevel { get; set; }

        /// <summary>
        /// These defaults apply whenever the caller leaves the properties unset.
        /// </summary>
        public bool TemplateSet { get; set; } = false;
        public NotificationApplication Application { get; set; } = NotificationApplication.Custom;
        public string ApplicationName { get; set; }

        public string Subject { get; set; }
        public string Message { get; set; }
        public IList<EmailAttachment> Attachments { get; set; }
    }
}
