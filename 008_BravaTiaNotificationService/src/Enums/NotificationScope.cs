/*
 * Delivery channels a request targets; Email is an alias equal to EmailNotification.
 */
using System.ComponentModel;

namespace BravaTia.NotificationService.Enums;

public enum NotificationScope
{
    [Description("Email Notification")]
    EmailNotification,
    Email = EmailNotification,
    [Description("Push Notification")]
    PushNotification,
    [Description("Ticketing Notification")]
    TicketingNotification
}
