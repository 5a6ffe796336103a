/*
 * Identifies the sending application; the Description attributes hold readable names.
 */
using System.ComponentModel;

namespace BravaTia.NotificationService.Enums
{
    public enum NotificationApplication
    {
        [Description("BravaTia Identity Application")]
        Identity,
        [Description("BravaTia Server, EA Application")]
        Server,
        [Description("BravaTia Directory Synchronization Service Application")]
        DSS,
        /// <summary>
        /// Alias with the same integer as DSS, so both names compare equal and serialize
        /// identically under default System.Text.Json settings.
        /// </summary>
        DirectorySyncService = DSS,
        [Description("BravaTia Broker Application")]
        Broker,
        [Description("BravaTia OneDirectorySync")]
        OneDirectorySync,
        [Description("BravaTia Alerts Service Application")]
        AlertsService,
        /// <summary>
        /// Default Application on requests; it has no Description.
        /// </summary>
        Custom
    }
}
