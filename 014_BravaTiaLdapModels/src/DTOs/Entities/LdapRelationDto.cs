/*
 * One row describing an entity's place in a synced hierarchy: path, group and parent, agent,
 * domain, sync and sync date, plus the sync flag.
 */
using System;

namespace BravaTia.Ldap.Models.DTOs.Entities
{
    public class LdapRelationDto
    {
        public string LdapPath { get; set; }
        public string GroupName { get; set; }
        public string AgentName { get; set; }
        public string DomainName { get; set; }
        public string SyncName { get; set; }
        public int EntityId { get; set; }
        public string EntityName { get; set; }
        public string ParentName { get; set; }
        public DateTime SyncDate { get; set; }
        public bool ShouldBeSync { get; set; }
    }
}
