/*
 * Kafka producer settings: SASL credentials, broker list, message timeout and size limit, a
 * delivery-report switch and a list of customer GUIDs.
 */
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Config
{
    public class KafkaConfigApp
    {
        public string SaslUsername { get; set; }
        public string SaslPassword { get; set; }
        public string Brokers { get; set; }
        public int MessageTimeoutMs { get; set; }
        public bool EnableDeliveryReports { get; set; }
        public int MessageMaxBytes { get; set; }
        public List<string> CustomersGuids { get; set; }
    }
}
