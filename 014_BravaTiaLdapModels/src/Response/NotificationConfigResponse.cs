/*
 * ErrorResponse that returns a NotificationConfig in Config.
 */
using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Models.Response
{
    public class NotificationConfigResponse : ErrorResponse
    {
        public NotificationConfig Config { get; set; }
    }
}
