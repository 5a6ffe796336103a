/*
 * Sync definition entity loaded and saved through NHibernate, linking an LDAP domain and an agent
 * to one sync job's settings: start node, depths, membership filter, schedule and flags. Members
 * are virtual so lazy proxies can override them. StartPath turns the stored node URI into a plain
 * path, and ShouldConsiderGroups uses the sync type and membership filter to decide whether groups
 * apply.
 */
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using System;
using System.Web;

namespace BravaTia.Ldap.Service.MariaDb.Domain
{
    [Serializable]
    public class SyncDefTransfer
    {
        public virtual int SyncDefId { get; set; }

        public virtual LdapDomainTransfer Domain { get; set; }

        public virtual LdapAgentTransfer Agent { get; set; }

        public virtual string Name { get; set; }

        public virtual string StartNodePath { get; set; }

        public virtual int SyncInterval { get; set; }

        public virtual int ActiveObjectsOnly { get; set; }

        public virtual string ObjectNameAttribute { get; set; }

        public virtual DateTime? RecentSyncUtc { get; set; }

        public virtual int SyncType { get; set; }

        public virtual char Enabled { get; set; }

        public virtual int ObjectSyncDepth { get; set; }

        public virtual int GroupSyncDepth { get; set; }

        public virtual LdapSyncObjectMembership ObjectMembershipFilter { get; set; }

        public virtual string FlatFixGroupName { get; set; }

        public virtual string GroupAttribute { get; set; }

        public virtual string GroupAttributePattern { get; set; }

        public virtual char CreateGroupFromStartNode { get; set; }

        public virtual ActiveObjectType ObjectsTypeToSync { get; set; }

        public virtual DateTime? CreatedUtc { get; set; }

        public virtual char SetDefaultGroup { get; set; }

        public virtual char DuringReset { get; set; }

        public virtual char ByInterval { get; set; }

        public virtual string StartFrom { get; set; }

        public virtual DateTime? NextRunTime { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual string SyncCron { get; set; }

        [Obsolete]
        public virtual bool SyncNow { get; set; }

        public virtual bool AlertEnabled { get; set; }

        public virtual bool IsNew => SyncDefId == 0;

        public virtual string StartPath
        {
            get
            {
                // Null or empty passes through unchanged, so callers can get null back.
                if (string.IsNullOrEmpty(StartNodePath))
                    return StartNodePath;

                // Only an absolute URI yields a path. The slashes at both ends are trimmed and the
                // rest is URL-decoded, so a path part of "/OU%3DSales/" becomes "OU=Sales".
                // Anything that does not parse as an absolute URI gives "".
                if (Uri.TryCreate(StartNodePath, UriKind.Absolute, out var uri))
                    return HttpUtility.UrlDecode(uri.AbsolutePath.Trim('/'));
                return "";
            }
        }

        /// <summary>
        /// Not saved, uses just to detect existing running jobs in memory (not saved)
        /// </summary>
        public virtual bool HasRunningJobs { get; set; }

        public virtual string SyncCycleJson { get; set; }

        public virtual Models.SyncDefinition.SyncCycle Cycle { get; set; }

        public virtual bool ShouldConsiderGroups()
        {
            // True when SyncType is one of the three group-based LdapSyncOperation values,
            // compared by their int values.
            var ret = (SyncType == (int)LdapSyncOperation.GroupMembers || SyncType == (int)LdapSyncOperation.LdapGroupTypeBuiltIn || SyncType == (int)LdapSyncOperation.LdapGroupTypeMemberAttribute);

            // Returns false only for a group-based sync type combined with the WithoutGroup
            // filter; every other combination, including any non-group sync type, yields true.
            if (ObjectMembershipFilter == LdapSyncObjectMembership.WithoutGroup && ret)
                return false;

            return true;
        }

    }
}
