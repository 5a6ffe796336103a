/*
 * Result of a directory scan: the list of scanned LdapEntity items and, for each entry key, a map
 * of property names to values. It is marked Serializable and carries AllowedBinaryDeserialization.
 */
using System;
using System.Collections.Generic;
using BravaTia.Ldap.Models.Attributes;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Models.Class
{
    [Serializable, AllowedBinaryDeserialization]
    public class SyncScanResult
    {
        public SyncScanResult(IList<LdapEntity> entities, Dictionary<string, Dictionary<string, string>> entryProperties)
        {
            Entities = entities;
            EntryProperties = entryProperties;
        }

        public IList<LdapEntity> Entities { get; set; }
        public Dictionary<string, Dictionary<string, string>> EntryProperties { get; set; }

        /// <summary>
        /// The constructor does not set this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<string> DeletedEntities { get; set; }
    }
}
