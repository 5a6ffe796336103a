/*
 * Serializable record of one synced directory object, with its sync flag and its LdapSyncEntity
 * links. Name and LdapUniqueId pass through Truncate on every set. ShouldSync exposes the '1'/'0'
 * char flag as a bool. DisableEnable copies one flag value to the entity and to all its links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Models.Attributes;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
#pragma warning disable 693

namespace BravaTia.Ldap.Models.LdapModels
{
    [Serializable, AllowedBinaryDeserialization]
    public class LdapEntity
    {
        /// <summary>
        /// One shared comparer instance serves every AddSyncEntity call.
        /// </summary>
        private static readonly LdapBasicSyncEntitiyComparer LdapBasicSyncEntityComparer = new LdapBasicSyncEntitiyComparer();

        private string _ldapUniqueId;
        private string _name;

        public virtual int Id { get; set; }

        public virtual string Name 
        {
            get => _name;
            // Passes the value through Truncate with a limit of 500; LdapUniqueId below uses 900.
            set => _name = value.Truncate(500);
        }

        public virtual string LdapUniqueId
        {
            get => _ldapUniqueId;
            set => _ldapUniqueId = value.Truncate(900);
        }

        public virtual LdapEntityType EntityType { get; set; }

        public virtual BravaTiaObjectTypes BravatiaObjectType { get; set; }
        
        public virtual int? BravatiaObjectId { get; set; }

        public virtual DateTime LastSyncDate { get; set; }

        public virtual DateTime? WhenChanged { get; set; }
        
        public virtual int LastSyncId { get; set; }

        public virtual string Email { get; set; }

        public override string ToString()
        {
            return string.Format(" Id:{0}, Name:{1}, LdapUniqueId:{2}, EntityType:{3} ",Id,Name,LdapUniqueId,EntityType);
        }

        public LdapEntity()
        {
            SyncEntities = new List<LdapSyncEntity>();
        }

        public virtual IList<LdapSyncEntity> SyncEntities { get; set; }

        public virtual char ShouldBeSync { get; set; }
        
        public virtual bool ShouldSync
        {
            // Any char other than '1' reads as false, including the default '\0' of a new entity.
            get { return ShouldBeSync == '1'; }
            set { ShouldBeSync = value ? '1' : '0'; }
        }        

        public virtual void AddSyncEntity(LdapSyncEntity syncEntity)
        {
            // Skips an entity that matches an existing one by path (ignoring case) and sync
            // definition id. The check scans the whole list.
            if (!SyncEntities.Contains(syncEntity, LdapBasicSyncEntityComparer))
            {
                SyncEntities.Add(syncEntity);
            }
        }

        /// <summary>
        /// Gives this entity and every link in SyncEntities the same char, so '0' turns ShouldSync
        /// off for all of them.
        /// </summary>
        protected internal virtual void DisableEnable(char isValid)
        {
            this.ShouldBeSync = isValid;

            foreach (var childSyncEntity in SyncEntities)
            {
                childSyncEntity.ShouldBeSync = isValid;
            }
        }

    }




}
