using BravaTia.Ldap.Models.Config;

namespace BravaTia.Ldap.Common
{
    public static class KafkaUtils
    {
        /// <summary>The Kafka settings file of the LDAP Service.</summary>
        public static KafkaConfigApp GetKafkaConfig(string path)
        {
            return Utils.GetObjectFromFile<KafkaConfigApp>(path, false);
        }
    }
}
