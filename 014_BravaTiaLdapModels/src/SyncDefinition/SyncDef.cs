/*
 * Serializable sync definition that ties an LdapDomain and an LdapAgentConfig to a start path,
 * depths, group and project settings, a schedule and char-coded flags, and derives further values
 * from them. StartPath parses StartNodePath back into a directory root, the reverse of what
 * BuildPath assembles. GetDecryptedCycle prefers SyncCycleJson over Cycle, and
 * ShouldConsiderGroups weighs the domain type, ObjectMembershipFilter and a sync type. Both
 * StartPath and ShouldConsiderGroups dereference Domain, so Domain must be set before either is
 * used.
 */
using System;
using BravaTia.Ldap.Models.Attributes;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using Newtonsoft.Json;
using System.Web;

namespace BravaTia.Ldap.Models.SyncDefinition
{
    /// <summary>
    /// [Serializable] extends to the Domain, Agent and Cycle values, so their types must also be
    /// serializable for a SyncDef to be written by the binary formatter.
    /// </summary>
    [AllowedBinaryDeserialization]
    [System.Serializable]
    public class SyncDef
    {
        /// <summary>
        /// IsNew is true while this is still 0, the int default.
        /// </summary>
        public virtual System.Int32 SyncDefId { get; set; }

        public virtual LdapDomain Domain { get; set; }

        public virtual LdapAgentConfig Agent { get; set; }

        public virtual System.String Name { get; set; }

        public virtual System.String StartNodePath { get; set; }

        //Minutes
        public virtual System.Int32 SyncInterval { get; set; }

        public virtual System.Int32 ActiveObjectsOnly { get; set; }

        public virtual System.String ObjectNameAttribute { get; set; }

        public virtual System.DateTime? RecentSyncUtc { get; set; }

        /// <summary>
        /// Held as a raw int; the ToCommonSyncType mappings in Extensions need it cast to
        /// LdapSyncType first, and ProjectSyncType cast to LdapProjectSyncType.
        /// </summary>
        public virtual System.Int32 SyncType { get; set; }

        public virtual System.Int32 ProjectSyncType { get; set; }

        /// <summary>
        /// A Char flag, like the other Char members here; Extensions.IsOne reads only '1' as on, so
        /// the default '\0' counts as off.
        /// </summary>
        public virtual System.Char Enabled { get; set; }

        public virtual System.Int32 ObjectSyncDepth { get; set; }

        public virtual System.Int32 GroupSyncDepth { get; set; }

        public virtual System.Int32 ProjectSyncDepth { get; set; }

        public virtual LdapSyncObjectMembership ObjectMembershipFilter { get; set; }

        public virtual System.String FlatFixGroupName { get; set; }

        public virtual System.String WrapperFixGroupName { get; set; }

        public virtual System.String GroupAttribute { get; set; }

        public virtual System.String GroupAttributePattern { get; set; }

        public virtual System.Char CreateGroupFromStartNode { get; set; }

        public virtual System.Char CreateProjectFromStartNode { get; set; }

        public virtual ActiveObjectType ObjectsTypeToSync { get; set; }

        public virtual System.String FlatFixProjectName { get; set; }

        public virtual System.String ProjectAttribute { get; set; }

        public virtual System.String ProjectAttributePattern { get; set; }

        public virtual DateTime? CreatedUtc { get; set; }

        /// <summary>
        /// empty Groups in JALDEREN attaches to this sync
        /// </summary>
        public virtual System.Char SetDefaultGroup { get; set; }

        /// <summary>
        /// empty Projects in JALDEREN attached to this sync
        /// </summary>
        public virtual System.Char SetDefaultProject { get; set; }

        /// <summary>
        /// indicates if the job was created during the RESET command        
        /// This field will contain '1' if the reset synchronization job(-s) was run before this one.
        /// </summary>
        public virtual System.Char DuringReset { get; set; }

        public virtual System.Char ByInterval { get; set; }

        public virtual System.String StartFrom { get; set; }

        public virtual DateTime? NextRunTime { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual System.String SyncCron { get; set; }

        public virtual System.String AttributesToSync { get; set; }

        /// <summary>
        /// Split again on each read. Null stays null and empty entries are kept, so "mail;cn;"
        /// gives ["mail", "cn", ""].
        /// </summary>
        public virtual string[] PropertiesToSync => AttributesToSync?.Split(';');

        [Obsolete]
        public virtual Boolean SyncNow { get; set; }

        public virtual Boolean AlertEnabled { get; set; }

        public virtual Boolean IsNew => SyncDefId == 0;

        public virtual string StartPath
        {
            get
            {
                // AzureAd, GoogleCds and Okta domains return StartNodePath as written, with no URI
                // parsing.
                if (Domain.Type == LdapServerType.AzureAd ||
                    Domain.Type == LdapServerType.GoogleCds ||
                    Domain.Type == LdapServerType.Okta)
                    return StartNodePath;

                // Null and "" come back unchanged.
                if (string.IsNullOrEmpty(StartNodePath))
                {
                    return StartNodePath;
                }

                Uri uri;
                if (Uri.TryCreate(StartNodePath, UriKind.Absolute, out uri))
                {
                    return HttpUtility.UrlDecode(uri.AbsolutePath.Trim('/'));
                }
                // Text that is not an absolute URI, such as a bare "OU=Sales,DC=corp", gives an
                // empty string, not the input.
                return "";
            }
            set { }
        }

        public virtual bool HasRunningJobs { get; set; }

        /// <summary>
        /// build LDAP path strin from domain and root
        /// </summary>
        /// <param name="domain">LDAP domain object</param>
        /// <param name="root">root directory object</param>
        /// <returns>built LDAP path string</returns>
        public static string BuildPath(LdapDomain domain, string root)
        {
            var basePath = $"LDAP://{domain.DomainName}:{domain.Port}";
            if (!string.IsNullOrEmpty(root))
                basePath += "/" + root;

            return basePath;
        }

        public virtual string SyncCycleJson { get; set; }

        public virtual SyncCycle Cycle { get; set; }

        /// <summary>
        /// The cycle as stored in SyncCycleJson; without stored JSON, Cycle as it is.
        /// </summary>
        public virtual SyncCycle GetDecryptedCycle()
        {
            // Malformed JSON throws from JsonConvert instead of falling back to Cycle. When JSON
            // is used, each call returns a newly deserialized SyncCycle.
            return string.IsNullOrEmpty(SyncCycleJson)
                ? Cycle
                : Newtonsoft.Json.JsonConvert.DeserializeObject<SyncCycle>(SyncCycleJson);
        }

        /// <summary>
        /// For AzureAd the result is true in every case: the inner check can be false only when the
        /// filter is ObjectsFromOUs, and that same condition makes the second operand true. Other
        /// domain types use the inner check alone.
        /// </summary>
        public virtual bool ShouldConsiderGroups(LdapCommonSyncType syncType)
        {
            if (Domain.Type == LdapServerType.AzureAd)
            {
                return ShouldConsiderMembershipGroup(syncType) ||
                       ObjectMembershipFilter == LdapSyncObjectMembership.ObjectsFromOUs;
            }
            
            return ShouldConsiderMembershipGroup(syncType);
        }

        /// <summary>
        /// Consider groups attribute/flat depends on filter that user set 
        /// for SyncObjectMembership for AzureAD is divergence
        /// </summary>
        /// <param name="syncType"></param>
        /// <returns></returns>
        private bool ShouldConsiderMembershipGroup(LdapCommonSyncType syncType)
        {
            // These are exact comparisons, not flag tests: Flat counts here, but
            // Flat|SecurityGroup does not.
            var isNeedConsiderGroup = syncType == LdapCommonSyncType.NoContainer ||
                                      syncType == LdapCommonSyncType.Attribute ||
                                      syncType == LdapCommonSyncType.Flat;

            // False only when ObjectsFromOUs meets one of those three types. For example,
            // ObjectsFromOUs with Attribute gives false, while ObjectsFromOUs with SecurityGroup
            // gives true.
            return !(ObjectMembershipFilter == LdapSyncObjectMembership.ObjectsFromOUs && isNeedConsiderGroup);
        }
        
        public override string ToString()
        {
            // Domain and Agent are rendered through their own ToString between *** markers, and a
            // null one renders as empty.
            return $"SyncDefId={SyncDefId}, Domain data***{Domain}***, Agent data***{Agent}***,Name={Name},StartNodePath={StartNodePath}," +
                   $"ActiveObjectsOnly={ActiveObjectsOnly},ObjectNameAttribute={ObjectNameAttribute},RecentSyncUtc={RecentSyncUtc}," +
                   $"SyncType={SyncType},ProjectSyncType={ProjectSyncType},Enabled={Enabled},ObjectSyncDepth={ObjectSyncDepth},GroupSyncDepth={GroupSyncDepth},ProjectSyncDepth={ProjectSyncDepth}" +
                   $"ObjectMembershipFilter={ObjectMembershipFilter}," +
                   $"FlatFixGroupName=" + FlatFixGroupName + ",GroupAttribute=" + GroupAttribute + ",GroupAttributePattern=" + GroupAttributePattern + "," +
                   $"CreateGroupFromStartNode={CreateGroupFromStartNode},CreateProjectFromStartNode={CreateProjectFromStartNode}," +
                   $"ObjectsTypeToSync={ObjectsTypeToSync},CreatedUtc={CreatedUtc}," +
                   $"SetDefaultGroup={SetDefaultGroup},SetDefaultProject={SetDefaultProject}," +
                   $"DuringReset={DuringReset},StartFrom={StartFrom},NextRunTime={NextRunTime}" +
                   $"UpdateDate={UpdateDate},SyncCron={SyncCron}";
        }
    }

    /// <summary>
    /// Nullable lookup criteria for sync definitions; Enabled here is a bool?, not a Char as on
    /// SyncDef.
    /// </summary>
    public class SyncDefFilter
    {
        public int? SyncDefId { get; set; }

        public LdapDomain Domain { get; set; }

        public LdapAgentConfig Agent { get; set; }

        public bool? Enabled { get; set; }

        public override string ToString()
        {
            // Enabled is left out of the text.
            return $"SyncDefId={SyncDefId}; Domain = {Domain}; Agent = {Agent}";
        }
    }
}
