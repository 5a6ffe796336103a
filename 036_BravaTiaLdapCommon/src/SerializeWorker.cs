using System.IO;
using BravaTia.Ldap.Models.Config;
using Newtonsoft.Json;

namespace BravaTia.Ldap.Common
{
    /// <summary>
    /// The LDAP Agent's files: its agent config file, the backup of it and the saved token.
    /// </summary>
    public static class SerializeWorker
    {
        public static LdapAgentConfig DeserializeConfigJsonFromFile(string path)
        {
            return Utils.GetObjectFromFile<LdapAgentConfig>(path, false);
        }

        public static void SaveConfigJsonToFile(LdapAgentConfig config, string path)
        {
            File.WriteAllText(path, SerializeJsonConf(config));
        }

        /// <summary>Copies the agent config file to the same name with ".bak".</summary>
        public static void BackupConfigFile()
        {
            var path = new AgentConfigApp(Utils.GetConfigRoot()).ConfigPath;
            File.Copy(path, path + ".bak", true);
        }

        /// <summary>The token saved in the JWT file; empty before the first one is saved.</summary>
        public static string GetJwt()
        {
            var path = new AgentConfigApp(Utils.GetConfigRoot()).JwtFilePath;
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public static string SerializeJsonConf(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }
    }
}
