/*
 * Sends an email notification for a failed sync job, using a notification configuration stored as
 * JSON in the database. The method checks the job status, loads the named setting through the
 * config worker and deserializes it. It builds a batch request only when notifications are enabled
 * and at least one email address is listed, then sends it through a new notification client. Send
 * errors and any exception raised inside are logged rather than rethrown.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using System.Text.Json;

namespace BravaTia.Ldap.Service.Workers;

public class NotificationWorker : BaseWorker, INotificationWorker
{
    private readonly ILdapServiceAppConfig _appConfig;
    private readonly IConfigWorker _configWorker;
    public NotificationWorker(ILdapServiceAppConfig appConfig, IConfigWorker configWorker, ILogger<NotificationWorker> logger) : base(logger, appConfig)
    {
        _appConfig = appConfig;
        _configWorker = configWorker;
    }

    public async Task SendFailedJobNotification(SyncJobData job)
    {
        try
        {
            // Only a job whose status is JobFailed produces a notification; any other status is
            // logged and the method returns.
            if (job.Status != SyncJobStatus.JobFailed)
            {
                Logger.LogInformation($"SendFailedJobNotification: Notification is not going to be sent for job with status {job.Status}");
                return;
            }

            var notificationConfigJson = await _configWorker.GetConfigSettingByNameAsync(Utils.NotificationsJsonConfigName);
            // A missing setting or an empty value returns before deserialization, which would
            // otherwise fail on empty input.
            if (string.IsNullOrEmpty(notificationConfigJson?.ConfigVal))
            {
                Logger.LogInformation("SendFailedJobNotification: Notification is not sent as no notification configuration is available in the database.");
                return;
            }

            var notificationConfig = JsonSerializer.Deserialize<NotificationConfig>(notificationConfigJson.ConfigVal);
            if (notificationConfig.NotificationsEnabled)
            {
                // A null email list gives a null count, so the comparison is false; a null or
                // empty list falls through to the final log line just like disabled notifications.
                if (notificationConfig.NotificationEmails?.Count > 0)
                {
                    // A new client is created on every call from the producer settings and the
                    // notification topic in the app configuration.
                    var notificationServiceClient = new NotificationService.NotificationClient(_appConfig.ProducerConfig, _appConfig.NotificationServiceTopic);
                    var notificationRequest = new NotificationService.Classes.NotificationMessagesBatchRequest()
                    {
                        Application = NotificationService.Enums.NotificationApplication.DirectorySyncService,
                        CustomerAddress = notificationConfig.NotificationEmails.Select(x => new NotificationService.Classes.Address() { Email = x }).ToList(),
                        Message = $"DSS sync failed\n{job}\nError: {job?.ErrorMessage}",
                        NotificationLevel = NotificationService.Enums.NotificationLevel.Detailed,
                        Scopes = new List<NotificationService.Enums.NotificationScope>()
                        {
                            NotificationService.Enums.NotificationScope.Email
                        },
                        Subject = $"DSS sync '" + job?.SyncDefData?.Name + "' failed"
                    };

                    var notificationResponse = await notificationServiceClient.SendBatchMessageAsync(notificationRequest);

                    // An error reported in the response is only logged; it does not reach the
                    // catch block and the success message is skipped.
                    if (notificationResponse.HasError)
                    {
                        Logger.LogError(notificationResponse.ErrorMessage);
                        return;
                    }
                    Logger.LogInformation("SendFailedJobNotification: Notification is sent to Kafka");
                    return;
                }
            }
            // Reached when notifications are disabled or no email addresses are configured.
            Logger.LogInformation("SendFailedJobNotification: No notifications are sent based on the config");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error sending failed job notification.");
        }
    }
}
