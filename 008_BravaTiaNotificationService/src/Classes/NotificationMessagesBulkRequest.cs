/*
 * Groups independent single-message requests so they travel as one payload.
 */
using System.Collections.Generic;

namespace BravaTia.NotificationService.Classes;

public class NotificationMessagesBulkRequest
{
    public IList<NotificationMessageRequest> BulkNotificationMessages { get; set; }
}
