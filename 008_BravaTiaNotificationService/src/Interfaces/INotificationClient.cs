/*
 * Sending contract covering one message, a list of messages, or one message to many addresses,
 * each resolving to a NotificationResponse that carries any error text.
 */
using BravaTia.NotificationService.Classes;
using BravaTia.NotificationService.Responses;
using System.Threading.Tasks;

namespace BravaTia.NotificationService.Interfaces;

public interface INotificationClient
{
    Task<NotificationResponse> SendMessageAsync(NotificationMessageRequest message);
    Task<NotificationResponse> SendBulkMessageAsync(NotificationMessagesBulkRequest message);
    Task<NotificationResponse> SendBatchMessageAsync(NotificationMessagesBatchRequest message);
}
