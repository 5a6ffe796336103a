using System;
using System.Collections.Generic;

namespace BravaTia.DirectorySyncModels.Classes
{
    /// <summary>A scanned directory entity as sent to the directory-sync receivers.</summary>
    public class DsEntity
    {
        public string Name { get; set; }
        public int EntityType { get; set; }
        public DateTime LastSyncDate { get; set; }
        public string LdapUniqueId { get; set; }
        public int ObjectType { get; set; }
        public char ShouldBeSync { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }

    /// <summary>The link of an entity to its parent container or group.</summary>
    public class DsSyncEntity
    {
        public DsEntity Entity { get; set; }
        public bool ShouldBeSync { get; set; }
        public DateTime LastSyncDate { get; set; }
        public DsSyncEntity Parent { get; set; }
        public string Path { get; set; }
    }
}
