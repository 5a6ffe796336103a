/*
 * Read model for a sync definition. It returns the domain and the agent as nested objects instead
 * of ids. Beside the stored settings it carries run status: HasRunningJobs, HasFailedLastJob, and
 * a nullable SyncJobStatus, which may be absent even when the flags are set.
 */
using BravaTia.Ldap.Models.DTOs.LdapDomains;
using BravaTia.Ldap.Models.Config;
using System;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.DTOs.SyncDefinitions
{
    public class GetSyncDefDto
    {
        public int SyncDefId { get; set; }
        public GetLdapDomainDto Domain { get; set; }
        public LdapAgentConfig Agent { get; set; }
        public string Name { get; set; }
        public string StartNodePath { get; set; }
        public bool ActiveObjectsOnly { get; set; }
        public string ObjectNameAttribute { get; set; }
        public DateTime? RecentSyncUtc { get; set; }
        public int SyncType { get; set; }
        public int ProjectSyncType { get; set; }
        public bool Enabled { get; set; }
        public int ObjectSyncDepth { get; set; }
        public int GroupSyncDepth { get; set; }
        public int ProjectSyncDepth { get; set; }
        /// <summary>
        /// The membership filter and object type come back as strings, unlike the enums taken on
        /// create and update.
        /// </summary>
        public string ObjectMembershipFilter { get; set; }
        public string FlatFixGroupName { get; set; }
        public string WrapperFixGroupName { get; set; }
        public string GroupAttribute { get; set; }
        public string GroupAttributePattern { get; set; }
        public bool CreateGroupFromStartNode { get; set; }
        public bool CreateProjectFromStartNode { get; set; }
        public string ObjectsTypeToSync { get; set; }
        public string FlatFixProjectName { get; set; }
        public string ProjectAttribute { get; set; }
        public string ProjectAttributePattern { get; set; }
        /// <summary>
        /// CreatedUtc is always present, while RecentSyncUtc and UpdateDate are nullable and may be
        /// absent.
        /// </summary>
        public DateTime CreatedUtc { get; set; }
        public bool SetDefaultGroup { get; set; }
        public bool SetDefaultProject { get; set; }
        public bool DuringReset { get; set; }
        public DateTime? UpdateDate { get; set; }
        public bool AlertEnabled { get; set; }
        public bool HasRunningJobs { get; set; }
        public SyncJobStatus? SyncJobStatus { get; set; }
        public bool HasFailedLastJob { get; set; }
        public SyncCycle Cycle { get; set; }
        public string AttributesToSync { get; set; }
    }
}
