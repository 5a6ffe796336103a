/*
 * Contract for turning different kinds of events into a PushNotificationPayload. Each event kind
 * has its own method: an invocation string, a forbidden-to-run model, a released process, a freed
 * license or a license release request.
 */
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.PushNotifications.Service.Infrastructure
{
    public interface IPushNotificationPayloadService
    {
        PushNotificationPayload GetInvokeProjectsUINotificationPayload(string payload, string userName);

        PushNotificationPayload GetForbiddenToRunNotificationPayload(ForbiddenToRunModel payload, string userName);

        PushNotificationPayload GetProcessReleasedNotificationPayload(ReleasedProcess process, string userName);

        PushNotificationPayload GetFreedLicenseNotificationPayload(FreedLicense license, string userName);

        /// <summary>
        /// Unlike the other methods, this one takes no user name, so the recipient must come from
        /// the request itself.
        /// </summary>
        PushNotificationPayload GetLicenseReleaseNotificationPayload(ReleaseLicenseRequest releaseLicenseRequest);
    }
}
