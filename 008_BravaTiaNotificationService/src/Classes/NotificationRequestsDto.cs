/*
 * Envelope serialized by NotificationClient; RequestType tells which one of the three payload
 * properties is filled, while the others stay null.
 */
using BravaTia.NotificationService.Enums;

namespace BravaTia.NotificationService.Classes;

public class NotificationRequestsDto
{
    public NotificationRequestType RequestType { get; set; }
    public NotificationMessageRequest OneNotification { get; set; }
    public NotificationMessagesBulkRequest BulkNotification { get; set; }
    public NotificationMessagesBatchRequest BatchNotification { get; set; }
}
