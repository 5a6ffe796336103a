/*
 * Flattened view of a sync definition for export. The domain and agent appear by name, and the
 * membership filter and object types appear as strings rather than the enums used on create.
 */
using System;

namespace BravaTia.Ldap.Models.DTOs.SyncDefinitions
{
    public class ExportSyncDefDto
    {
        public int SyncDefId { get; set; }
        public string SyncName { get; set; }
        public bool Status { get; set; }
        public string DomainName { get; set; }
        public string AgentName { get; set; }
        public string StartNodePath { get; set; }
        /// <summary>
        /// Qualified through the SyncDefinition namespace because this file imports only System.
        /// </summary>
        public SyncDefinition.SyncCycle Cycle { get; set; }
        public string ObjectsTypeToSync { get; set; }
        public bool ActiveObjectsOnly { get; set; }
        public string ObjectNameAttribute { get; set; }
        public string ObjectMembershipFilter { get; set; }
        public int ObjectSyncDepth { get; set; }
        /// <summary>
        /// Nullable, so a definition with no recorded sync time exports null here.
        /// </summary>
        public DateTime? RecentSyncUtc { get; set; }
        public string Group { get; set; }
        public string Project { get; set; }
        public string FlatFixGroupName { get; set; }
        public bool CreateGroupFromStartNode { get; set; }
        public bool CreateProjectFromStartNode { get; set; }
        public int GroupSyncDepth { get; set; }
        public int ProjectSyncDepth { get; set; }
        public string GroupAttribute { get; set; }
        public string GroupAttributePattern { get; set; }
        public string FlatFixProjectName { get; set; }
        public string ProjectAttribute { get; set; }
        public string ProjectAttributePattern { get; set; }
        public bool SetDefaultGroup { get; set; }
        public bool SetDefaultProject { get; set; }
        public bool AlertEnabled { get; set; }
    }
}
