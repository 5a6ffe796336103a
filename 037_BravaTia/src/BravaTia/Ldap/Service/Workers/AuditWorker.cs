/*
 * Forwards agent-related events to an external audit client. Each record is tagged with this
 * service's name, the event's enum name, and the requesting user, customer and email from the
 * per-request settings. The whole method sits in one try block, so a disabled audit, an
 * unsupported event or a failing client never reaches the caller; errors are only logged.
 */
using AuditService;
using AuditService.Client;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using System;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class AuditWorker : BaseWorker, IAuditWorker
    {
        private readonly ILdapServiceRequestSettings _requestSettings;
        private readonly IAuditClient _auditClient;
        /// <summary>
        /// Sent as the service name on every audit record.
        /// </summary>
        private const string ServiceName = "BravaTia.Ldap.Service";
        
        public AuditWorker(ILogger<AuditWorker> logger, ILdapServiceAppConfig appConfig, IAuditClient auditClient, ILdapServiceRequestSettings requestSettings) : 
            base(logger, appConfig)
        {
            _auditClient = auditClient;
            _requestSettings = requestSettings;
        }

        public async Task HandleAuditEventAsync(AuditEvents auditEvent, string additionalInfo)
        {
            try
            {
                if (!AppConfig.AuditEnabled)
                    return;

                // The enum member's name, such as AgentDeleted, becomes the event name.
                var eventName = Enum.GetName(typeof(AuditEvents), auditEvent);
                // An empty or null user name is recorded as "none".
                string userName = string.IsNullOrEmpty(_requestSettings.UserName) ? "none" : _requestSettings.UserName;

                switch (auditEvent)
                {
                    // All listed agent events share the Configuration type; only the event name
                    // and additional text differ.
                    case AuditEvents.AgentUpdated:
                    case AuditEvents.AgentDeleted:
                    case AuditEvents.AgentCreated:
                    case AuditEvents.NewAgentCreated:
                    case AuditEvents.AgentSyncsUpdated:
                    case AuditEvents.AgentGetConfiguration:
                    case AuditEvents.AgentPostStatistics:
                    case AuditEvents.AgentUpdated2:
                    case AuditEvents.AgentAlert:
                            await _auditClient.LogAuditEvent(ServiceName, AuditEventType.Configuration, eventName, additionalInfo,
                                userName, _requestSettings.SaaSCustomerName, _requestSettings.UserEmail);
                            break;
                    default:
                        // Any other event is rejected here, and the catch below turns that into a
                        // log entry rather than an exception for the caller.
                        throw new ArgumentOutOfRangeException(nameof(auditEvent), auditEvent, null);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "An error occurred while trying to report to Audit Service");
            }
        }
    }
}
