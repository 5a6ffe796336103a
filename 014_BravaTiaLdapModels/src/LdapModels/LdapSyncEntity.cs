/*
 * Serializable sync record for one directory entry, linking its definition, its entity, and its
 * parent and child records. A plain DTO with bool ShouldBeSync sits beside it.
 */
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Attributes;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Collections.Generic;


namespace BravaTia.Ldap.Models.LdapModels
{
    [Serializable]
    [AllowedBinaryDeserialization]
    public class LdapSyncEntity
    {
        private string _path;

        public LdapSyncEntity()
        {
            // The child list starts out empty, never null, and RelationBuiltInBravaTia starts as
            // '0'.
            ChildSyncEntities = new List<LdapSyncEntity>();
            RelationBuiltInBravaTia = '0';
        }

        public virtual string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // Every stored path goes through Truncate(250).
                _path = value.Truncate(250);
            }
        }
        public virtual SyncDef LdapSyncDef { get; set; }

        public virtual LdapSyncEntity ParentLdapSyncEntity { get; set; }

        public virtual LdapEntity Entity { get; set; }

        public virtual IList<LdapSyncEntity> ChildSyncEntities { get; set; }

        /// <summary>
        /// Kept as a char, while the DTO exposes a bool.
        /// </summary>
        public virtual Char ShouldBeSync { get; set; }

        public virtual DateTime LastSyncDate { get; set; }

        public virtual Char RelationBuiltInBravaTia { get; set; }

        public override string ToString()
        {
            return $"Path:{Path}, LastSyncDate:{LastSyncDate}, ShouldBeSync:{ShouldBeSync}, RelationBuiltInBravaTia:{RelationBuiltInBravaTia} ";
        }
    }

    public class LdapSyncEntityDto
    {
        public string Path { get; set; }
        public LdapSyncEntityDto Parent { get; set; }
        public LdapEntityDto Entity { get; set; }
        public bool ShouldBeSync { get; set; }
        public DateTime LastSyncDate { get; set; }
    }
}
