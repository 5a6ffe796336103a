/*
 * Builds the property sets that Quartz schedulers are created from. The first set is read from a
 * JSON file of string pairs, with the data-source connection string added to it. The second set is
 * in code: binary serialization and an instance name taken from the job type, so each job type
 * gets its own named scheduler.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;

namespace BravaTia.Ldap.Service.Workers
{
    public static class QuartzPropertyFactory
    {
        public static NameValueCollection GetCloudProps(string connectionString, string filePath)
        {
            if (File.Exists(filePath))
            {
                var configText = File.ReadAllText(filePath);
                var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(configText);
                var props = new NameValueCollection(dict.Count);
                foreach (var key in dict.Keys)
                {
                    props.Add(key, dict[key]);
                }

                // This key is added after the file's entries. If the file already has it,
                // NameValueCollection.Add keeps both values, and reading the key returns them
                // joined by a comma.
                props.Add("quartz.dataSource.DSS.connectionString", connectionString);

                return props;
            }
            // A missing file gives an empty collection, so the connection string is not added
            // either.
            return new NameValueCollection();
        }

        public static NameValueCollection GetRamProps<TJob>()
        {
            var props = new NameValueCollection()
            {
                { "quartz.serializer.type", "binary" },
                { "quartz.scheduler.instanceName", typeof(TJob).Name}
            };
            return props;
        }
    }
}
