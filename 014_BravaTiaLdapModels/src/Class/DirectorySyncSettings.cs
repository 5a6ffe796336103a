/*
 * Base class for per-directory sync settings; it loads custom attribute mappings from disk inside
 * its constructor. Each concrete subclass reads its own customAttributeMappings.json from a folder
 * named after its runtime type, so every subclass needs that file to be present next to the
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Class
{
    public abstract class DirectorySyncSettings
    {
        const string customAttributeMappingFileName = "customAttributeMappings.json";

        public ReadonlyStringDictionary CustomAttributeMappings { get; }

        public DirectorySyncSettings()
        {
            // The path is <assembly folder>/syncSettings/<type name with lowered first letter>; a
            // subclass named AdSettings reads syncSettings/adSettings.
            var settingsDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "syncSettings", TransformToLowerCamelCase(GetType().Name));


            // If the file is missing, File.ReadAllText throws, so constructing any subclass fails.
            // The mappings are read-only afterwards.
            CustomAttributeMappings = JsonConvert.DeserializeObject<ReadonlyStringDictionary>(File.ReadAllText(Path.Combine(settingsDirectory, customAttributeMappingFileName)));
        }

        private string TransformToLowerCamelCase(string text)
        {
            // Only the first character is lowered, so "AdSettings" becomes "adSettings"; null and
            // empty strings are returned unchanged.
            return string.IsNullOrEmpty(text) ? text : text[0].ToString().ToLower() + text.Substring(1);
        }

        /// <summary>
        /// Subclasses can override this to report another entity type for organizational units.
        /// </summary>
        public virtual LdapEntityType OrganizationUnitLdapEntityType => LdapEntityType.OrganizationalUnit;
    }
}
