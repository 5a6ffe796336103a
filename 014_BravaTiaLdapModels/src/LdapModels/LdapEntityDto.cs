/*
 * Plain data copy of LdapEntity's scalar fields, without Email or the sync-entity list, and with
 * no truncation of Name or LdapUniqueId. ToString lists every field as name=value pairs.
 */
using System;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.LdapModels
{
    public class LdapEntityDto
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }
        public virtual string LdapUniqueId { get; set; }
        public virtual LdapEntityType EntityType { get; set; }
        public virtual BravaTiaObjectTypes BravatiaObjectType { get; set; }
        public virtual int? BravatiaObjectId { get; set; }
        public virtual DateTime LastSyncDate { get; set; }
        /// <summary>
        /// Raw flag char; LdapEntity reads '1' as should sync and any other char as not.
        /// </summary>
        public virtual char ShouldBeSync { get; set; }
        public virtual DateTime? WhenChanged { get; set; }
        public virtual int LastSyncId { get; set; }

        public override string ToString()
        {
            // No separator comes before BravatiaObjectId, so it runs on from the previous value.
            return $"Id={ Id }, Name={ Name }, LdapUniqueId={ LdapUniqueId }, EntityType={ EntityType }, BravatiaObjectType={ BravatiaObjectType }" +
                $"BravatiaObjectId={ BravatiaObjectId },LastSyncDate={ LastSyncDate },ShouldBeSync={ ShouldBeSync },WhenChanged={ WhenChanged },LastSyncId={ LastSyncId }";
        }
    }
}
