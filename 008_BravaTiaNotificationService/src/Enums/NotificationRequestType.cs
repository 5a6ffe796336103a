/*
 * Tells a consumer which NotificationRequestsDto payload is set; each value is named after the
 * client operation that sets it.
 */
using System.ComponentModel;

namespace BravaTia.NotificationService.Enums;

public enum NotificationRequestType
{
    [Description("Send one notification message")]
    SendMessageAsync,
    [Description("Send a list of notification messages")]
    SendMessagesBulkAsync,
    [Description("Send one notification message for multiple users")]
    SendMessageBatchAsync
}
