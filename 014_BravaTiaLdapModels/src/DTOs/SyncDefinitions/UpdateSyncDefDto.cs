/*
 * Input for changing an existing sync definition, identified by SyncDefId. Unlike the create
 * input, most value fields here are nullable, so an omitted setting can be told apart from false
 * or 0. SyncDefId, DomainId and AgentId are not nullable, so they always carry a value.
 */
using BravaTia.Ldap.Models.Enum;
using System;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.SyncDefinitions
{
    public class UpdateSyncDefDto
    {
        public int SyncDefId { get; set; }
        public int DomainId { get; set; }
        public int AgentId { get; set; }
        public string Name { get; set; }
        public string StartNodePath { get; set; }
        public bool? ActiveObjectsOnly { get; set; }
        public string ObjectNameAttribute { get; set; }
        /// <summary>
        /// RecentSyncUtc appears here, although the create input has no such field.
        /// </summary>
        public DateTime? RecentSyncUtc { get; set; }
        public int? SyncType { get; set; }
        public int? ProjectSyncType { get; set; }
        public bool? Enabled { get; set; }
        public int? ObjectSyncDepth { get; set; }
        public int? GroupSyncDepth { get; set; }
        public int? ProjectSyncDepth { get; set; }
        public LdapSyncObjectMembership? ObjectMembershipFilter { get; set; }
        public string FlatFixGroupName { get; set; }
        public string WrapperFixGroupName { get; set; }
        public string GroupAttribute { get; set; }
        public string GroupAttributePattern { get; set; }
        public bool? CreateGroupFromStartNode { get; set; }
        public bool? CreateProjectFromStartNode { get; set; }
        public ActiveObjectType? ObjectsTypeToSync { get; set; }
        public string FlatFixProjectName { get; set; }
        public string ProjectAttribute { get; set; }
        public string ProjectAttributePattern { get; set; }
        public bool? SetDefaultGroup { get; set; }
        public bool? SetDefaultProject { get; set; }
        public bool? DuringReset { get; set; }
        public string StartFrom { get; set; }
        public bool? AlertEnabled { get; set; }
        /// <summary>
        /// Cycle is declared without a question mark, unlike the other value settings in this
        /// class.
        /// </summary>
        public SyncCycle Cycle { get; set; }
        public string AttributesToSync { get; set; }
    }
}
