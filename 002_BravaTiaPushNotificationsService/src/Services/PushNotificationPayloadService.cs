/*
 * Builds the titled, typed notification payloads sent to a user for project selection, forbidden
 * applications, released processes, freed licenses and license release requests. Each method fills
 * a PushNotificationModel whose MessageType is repeated under the "messageType" key of Data. It
 * pairs that model with the username the notification is addressed to.
 */
using System.Collections.Generic;
using BravaTia.PushNotifications.Service.Infrastructure;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Notifications;

namespace BravaTia.PushNotifications.Service.Services
{
    public class PushNotificationPayloadService : IPushNotificationPayloadService
    {
        /// <summary>
        /// Key under which every payload's Data repeats its MessageType.
        /// </summary>
        private const string MessageTypeDictionaryKey = "messageType";
        
        /// <summary>
        /// payload is the name of the project the usage is currently assigned to; when it is null,
        /// the body only asks the user to pick a project.
        /// </summary>
        public PushNotificationPayload GetInvokeProjectsUINotificationPayload(string? payload, string userName)
        {
            var pushNotificationBody = "Select the Project you are currently working at.";
           
            if (payload != null)
            {
                // Example: payload "Alpha" gives "Select the Project you are currently working at.
                // Your current usage is assigned to project "Alpha"." before the click hint is
                // appended.
                pushNotificationBody += " Your current usage is assigned to project \"" + payload + "\".";
            }
            
            return new PushNotificationPayload()
            {
                Notification = new PushNotificationModel()
                {
                    Body = pushNotificationBody + " \nClick here to select another project",
                    MessageType = "InvokeProjectsUI",
                    Title = "BravaTia Personal Dashboard: Assign Project for license usage",
                    Data = new Dictionary<string, object>() { { MessageTypeDictionaryKey, "InvokeProjectsUI" } }
                },
                Username = userName
            };
        }
        
        /// <summary>
        /// payload may be null, in which case the generic text is kept.
        /// </summary>
        public PushNotificationPayload GetForbiddenToRunNotificationPayload(ForbiddenToRunModel payload, string userName)
        {
            var pushNotificationBody = "Forbidden to run.";
           
            if (payload != null)
            {
                // The base text has exactly one period, so Replace swaps it for the process name
                // and check-out message; example: process "tool.exe" with message "M" gives
                // "Forbidden to run - "tool.exe". \nM".
                pushNotificationBody = pushNotificationBody.Replace(".", " - \"" + payload.ProcessName + "\". \n" + payload.CheckOutMessage);
            }
            
            return new PushNotificationPayload()
            {
                Notification = new PushNotificationModel()
                {
                    Body = pushNotificationBody,
                    MessageType = "AppManagerForbiddenToRun",
                    Title = "BravaTia Agent: App Forbidden to run",
                    Data = new Dictionary<string, object>() { { MessageTypeDictionaryKey, "AppManagerForbiddenToRun" } }
                },
                Username = userName
            };
        }
        
        /// <summary>
        /// Closed and Forbidden release types are both reported as "closed"; every other value is
        /// reported as "suspended".
        /// </summary>
        public PushNotificationPayload GetProcessReleasedNotificationPayload(ReleasedProcess process, string userName)
        {
            var releaseType = process.ReleaseType == ReleaseType.Closed || process.ReleaseType == ReleaseType.Forbidden
                ? "closed"
                : "suspended";

            return new PushNotificationPayload()
            {
                Notification = new PushNotificationModel()
                {
                    Body = $"Process \"{process.ProcessName}\" has been {releaseType}. \nClick here to resume the process",
                    MessageType = "ProcessReleased",
                    Title = "BravaTia Agent: Process released",
                    Data = new Dictionary<string, object>() { { MessageTypeDictionaryKey, "ProcessReleased" } }
                },
                Username = userName
            };
        }
        
        /// <summary>
        /// The body names the license and its vendor, both taken from the FreedLicense.
        /// </summary>
        public PushNotificationPayload GetFreedLicenseNotificationPayload(FreedLicense license, string userName)
        {
            return new PushNotificationPayload()
            {
                Notification = new PushNotificationModel()
                {
                    Body = $"The {license.LicenseName} ({license.Vendor}) license that you were looking for has been released",
                    MessageType = "FreedLicense",
                    Title = "BravaTia Agent: Available License",
                    Data = new Dictionary<string, object>() { { MessageTypeDictionaryKey, "FreedLicense" } }
                },
                Username = userName
            };
        }
        
        /// <summary>
        /// The recipient is UsernameToReleaseLicense from the request, not a separate parameter,
        /// and the body asks that user to close the application if the feature is unused.
        /// </summary>
        public PushNotificationPayload GetLicenseReleaseNotificationPayload(ReleaseLicenseRequest releaseLicenseRequest)
        {
            return new PushNotificationPayload()
            {
                Notification = new PushNotificationModel()
                {
                    Body = $"If {releaseLicenseRequest.FeatureName} from {releaseLicenseRequest.ProductName} " +
                           $"is not in use, please close the application. One or more users are waiting for it.",
                    MessageType = "RequestLicenseRelease",
                    Title = "License release request",
                    Data = new Dictionary<string, object>() { { MessageTypeDictionaryKey, "RequestLicenseRelease" } }
                },
                Username = releaseLicenseRequest.UsernameToReleaseLicense
            };
        }
    }
}
