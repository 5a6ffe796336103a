/*
 * Records one changed directory entry by its unique id and optional change time, together with its
 * parent DNs and their sync definitions.
 */
using System;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Class
{
    public class ChangedEntity
    {
        public string LdapUniqueId { get; set; }
        public DateTime? WhenChanged { get; set; }
        public IList<RelatedSyncEntity> ParentEntitiesDns { get; set; }
    }
}
