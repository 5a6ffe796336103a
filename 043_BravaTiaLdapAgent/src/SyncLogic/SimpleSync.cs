/*
 * Turns directory entries into in-memory LDAP entities and their sync entities for one sync
 * definition, and carries marks from earlier syncs onto them. The constructor loads those marks
 * from the given sync entity records and can create a fixed wrapper virtual group, so this must
 * happen before any entry is handled. Each entry is then passed to HandleEntry with its parent and
 * depth. Containers go to overridable hooks, while users and computers pass the membership and
 * object-type filters before HandleEntity builds or reuses an entity keyed by Dn.
 * AddSyncSyncEntity then links one sync entity per parent group and builds its Path. Entities and
 * RequiredDirectoryEntryProperties hold the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    /// <summary>
    /// Base sync strategy: container handling and parent-group lookup are virtual hooks, so here
    /// every object is placed under the wrapper group, or under a null parent when none is
    /// configured.
    /// </summary>
    public class SimpleSync
    {
        /// <summary>
        /// Maps entity LdapUniqueId to its last sync date for entities whose ShouldBeSync is '0'.
        /// HandleEntity reads it to set ShouldSync to false. Keys compare without regard to case.
        /// </summary>
        private Dictionary<string, DateTime> _dbEntitiesMarkNotToBeSync;
        /// <summary>
        /// Maps sync entity Path to its last sync date for records with ShouldBeSync false.
        /// AddSyncSyncEntity checks it before the to-be-synced map.
        /// </summary>
        private Dictionary<string, DateTime> _dbSyncEntitiesMarkNotToBeSync;
        /// <summary>
        /// Maps sync entity Path to its last sync date for records with ShouldBeSync true, so a
        /// rebuilt sync entity whose Path matches keeps that date.
        /// </summary>
        private Dictionary<string, DateTime> _dbSyncEntitiesMarkToBeSync;
        /// <summary>
        /// Stays null unless WrapperFixGroupName is set. GetGroups returns it as the only parent
        /// for every object.
        /// </summary>
        internal LdapSyncEntity _wrapperFixedGroupSyncEntity;

        protected readonly DirectorySyncSettings SyncSettings;

        protected readonly ILogger Logger;
        protected readonly SyncDef SyncDef;
        /// <summary>
        /// Entities keyed by Dn, ignoring case. It also holds the wrapper group under its group
        /// name.
        /// </summary>
        protected readonly Dictionary<string, LdapEntity> Entities;

        /// <summary>
        /// Zero means no depth limit, as HandleEntry shows.
        /// </summary>
        public int ContainerSyncDepth => ContainerSyncDepthFunc(SyncDef);

        public char CreateContainerFromStartNode => CreateContainerFromStartNodeFunc(SyncDef);

        public LdapCommonSyncType SyncType => SyncTypeFunc(SyncDef);

        /// <summary>
        /// These three Func properties read their values from SyncDef. A derived class can override
        /// them to take group-specific settings from other SyncDef fields.
        /// </summary>
        protected virtual Func<SyncDef, int> ContainerSyncDepthFunc => syncDef => syncDef.GroupSyncDepth;

        protected virtual Func<SyncDef, char> CreateContainerFromStartNodeFunc =>
            syncDef => syncDef.CreateGroupFromStartNode;

        protected virtual Func<SyncDef, LdapCommonSyncType> SyncTypeFunc =>
            syncDef => ((LdapSyncType) syncDef.SyncType).ToCommonSyncType();

        /// <summary>
        /// Holds the properties read from each synced non-container object, keyed by Dn ignoring
        /// case. Only filled by HandleEntity when at least one property was found.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> RequiredDirectoryEntryProperties { get; } =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public SimpleSync(SyncDef syncDef,
            IList<LdapSyncEntityDto> syncEntities,
            LdapService ldapService,
            bool isPreview)
        {
            SyncSettings = ldapService.SyncSettings;
            // Created before the wrapper group is added below, which needs the dictionary to
            // exist.
            Entities = new Dictionary<string, LdapEntity>(StringComparer.OrdinalIgnoreCase);
            IsPreview = isPreview;

            SyncDef = syncDef;
            Logger = LogManager.GetCurrentClassLogger();

            // Loads the mark dictionaries before anything else can call HandleEntity or
            // AddSyncSyncEntity, since both read them without a null check.
            SetSyncEntities(syncEntities);

            if (!string.IsNullOrEmpty(SyncDef.WrapperFixGroupName))
            {
                var (wrapperGroup, entitySyncEntity) = CreateVirtualGroupEntity(SyncDef.WrapperFixGroupName);
                _wrapperFixedGroupSyncEntity = entitySyncEntity;
                // Entities is empty at this point, so Add cannot meet a duplicate key.
                Entities.Add(SyncDef.WrapperFixGroupName, wrapperGroup);
            }

            // Hands the resolved common sync type to the service.
            ldapService.SetSyncType(SyncType);
        }

        /// <summary>
        /// Returns a new list, so callers can change it without changing Entities.
        /// </summary>
        public IList<LdapEntity> GetEntities()
        {
            return Entities.Values.ToList();
        }

        public bool IsPreview { get; }

        /// <summary>
        /// Dispatches one entry by its resolved type and returns that type, or null when it can't
        /// be resolved. Containers go to HandleContainerEntry or PushNullContainer, and users and
        /// computers go to HandleObject.
        /// </summary>
        public LdapEntityType? HandleEntry(ILdapObject parentDir, ILdapObject entry, int currentDepth)
        {
            Logger.Debug("Handling entry [{0}] of parent [{1}]", entry.Dn, parentDir?.Dn);
            var entryType = entry.GetLdapEntityType(SyncType, SyncDef);

            if (entryType != null)
            {
                switch (entryType)
                {
                    case LdapEntityType.OrganizationalUnit:
                    case LdapEntityType.Organization:
                    case LdapEntityType.Container:
                    case LdapEntityType.Group:
                    case LdapEntityType.WindowsDomain:
                        // Example: with ContainerSyncDepth 2, entries at depth 1 and 2 are
                        // handled, while depth 3 takes the else branch and only pushes a null
                        // container.
                        if (ContainerSyncDepth == 0 || currentDepth <= ContainerSyncDepth)
                        {
                            // A null parent marks the start node. With
                            // CreateContainerFromStartNode '0' it gets no group, but a null
                            // container is still pushed so each push has a matching pop.
                            if (parentDir == null && CreateContainerFromStartNode == '0')
                            {
                                Logger.Debug(
                                    "Do not create a group for start node: {0}, since CreateGroupFromStartNode = '0'",
                                    entry.Dn);
                                PushNullContainer();
                                break;
                            }

                            HandleContainerEntry(entry);
                        }
                        else
                        {
                            PushNullContainer();
                            Logger.Debug("Not handing container entry {0}, since currentDepth is {1}", entry.Dn,
                                currentDepth);
                        }

                        break;

                    case LdapEntityType.User:
                    case LdapEntityType.Computer:
                        HandleObject(parentDir, entry);
                        break;

                    default:
                        Logger.Warn("Unknown entry type for entry [" + entry.Dn + "], skip it.");
                        break;
                }
            }
            else
            {
                Logger.Warn("Entry " + entry.Dn + " has EntryType null , hence will not be handled");
            }

            return entryType;
        }

        /// <summary>
        /// Keeps only the element's groups whose resolved type matches the membership filter. With
        /// OrganizationUnitOnly that is the settings' organizational-unit type, and with any other
        /// filter it is Group.
        /// </summary>
        public IEnumerable<LdapElement> FilterGroupsByUserMembershipFilter(LdapElement ldapElement,
            LdapCommonSyncType syncDefSyncType)
        {
            var supportedLdapGroup = SyncDef.ObjectMembershipFilter == LdapSyncObjectMembership.OrganizationUnitOnly
                ? SyncSettings.OrganizationUnitLdapEntityType
                : LdapEntityType.Group;

            return ldapElement.Groups.Where(g => g.GetLdapEntityType(syncDefSyncType, SyncDef) == supportedLdapGroup);
        }

        /// <summary>
        /// Decides whether a user or computer is added. The membership filter runs first, then the
        /// ObjectsTypeToSync check can still veto it. In preview nothing is added even when the
        /// entry passes.
        /// </summary>
        private void HandleObject(ILdapObject parentEntry, ILdapObject entry)
        {
            bool addEntry = HandleMembershipFilter(parentEntry, entry);
            var objectType = entry.GetLdapEntityType(SyncType, SyncDef);
            if (objectType == LdapEntityType.Computer && SyncDef.ObjectsTypeToSync == ActiveObjectType.User)
            {
                Logger.Debug(
                    $"Do not add computer entry [{entry.Dn}], since syncing users in sync [{SyncDef.SyncDefId},{SyncDef.Name}].");
                addEntry = false;
            }
            else if (objectType == LdapEntityType.User && SyncDef.ObjectsTypeToSync == ActiveObjectType.Computer)
            {
                Logger.Debug(
                    $"Do not add user entry [{entry.Dn}], since syncing computers in sync [{SyncDef.SyncDefId},{SyncDef.Name}].");
                addEntry = false;
            }

            if (addEntry)
            {
                if (!IsPreview)
                {
                    Logger.Debug($"Adding user entry [{entry.Dn}], under parent {parentEntry?.Dn ?? "null"} ");
                    AddSyncEntity(entry);
                }
            }
            else
            {
                Logger.Debug(
                    $"Not adding user entry {entry.Dn} of parent {parentEntry?.Dn ?? "null"} if UserMembershipFilter is {SyncDef.ObjectMembershipFilter}");
            }
        }

        /// <summary>
        /// A null parent always passes. Otherwise All passes everything, OrganizationUnitOnly and
        /// GroupOnly compare the parent's resolved type, and any other filter value returns false.
        /// </summary>
        private bool HandleMembershipFilter(ILdapObject parentEntry, ILdapObject entry)
        {
            if (parentEntry == null)
            {
                Logger.Debug("parentEntry of entry {0} is null ", entry.Dn);
                return true;
            }

            var parentType = parentEntry.GetLdapEntityType(SyncType, SyncDef);
            switch (SyncDef.ObjectMembershipFilter)
            {
                case LdapSyncObjectMembership.All:
                    return true;
                case LdapSyncObjectMembership.OrganizationUnitOnly:
                    return parentType == SyncSettings.OrganizationUnitLdapEntityType;
                case LdapSyncObjectMembership.GroupOnly:
                    return parentType == LdapEntityType.Group;
            }

            return false;
        }

        /// <summary>
        /// Builds or reuses the entity, then creates one sync entity for each parent group. It
        /// returns an empty array when the entity can't be resolved or has an invalid name.
        /// </summary>
        internal LdapSyncEntity[] AddSyncEntity(ILdapObject entry)
        {
            var entity = HandleEntity(entry);

            if (entity == null || !entity.HasValidName())
            {
                return Array.Empty<LdapSyncEntity>();
            }

            // With no wrapper group configured GetGroups yields a single null. The Select then
            // runs once with a null parent instead of being skipped.
            var groups = GetGroups(entry).AddNullOnEmpty();
            var syncEntities = groups.Select(group => AddSyncSyncEntity(entry, group, entity)).ToArray();

            return syncEntities;
        }

        /// <summary>
        /// Builds the sync entity linking an entity to one parent, and gives it a Path that is
        /// matched against the stored marks. Example: entry name "jdoe", Dn "cn=jdoe,ou=x", parent
        /// "Staff" of type VirtualGroup, SyncDefId 7 and type User give
        /// "jdoe-cn=jdoe,ou=x@Staff_VirtualGroup@7@User".
        /// </summary>
        private LdapSyncEntity AddSyncSyncEntity(ILdapObject entry, LdapSyncEntity parent, LdapEntity entity)
        {
            var entryName = GetEntryName(entry, entity.EntityType);

            var parentName = parent?.Entity.Name ?? "Null";

            var syncEntityUniqueId = entryName + "-" + entry.Dn;

            var doNotAddToParent = false;
            // A non-user, non-computer entity named like its parent, ignoring case, gets Path id =
            // entry name alone and parent "Null", and is not attached to the entity or the parent.
            if (entity.EntityType != LdapEntityType.User && entity.EntityType != LdapEntityType.Computer &&
                entity.Name.ToLower() == parent?.Entity.Name.ToLower())
            {
                parentName = "Null";
                syncEntityUniqueId = entryName;
                doNotAddToParent = true;
            }

            var ldapSyncEntity = new LdapSyncEntity
            {
                LastSyncDate = SyncDef.RecentSyncUtc ?? DateTime.UtcNow,
                ParentLdapSyncEntity = parent,
                Path = $"{syncEntityUniqueId}@{parentName}_{parent?.Entity?.EntityType}@{SyncDef.SyncDefId}@{entity.EntityType}",
                LdapSyncDef = SyncDef,
                Entity = entity
            };

            // True for every type that IsContainer rejects, which includes User and Computer.
            var isEntityContainer = !entity.EntityType.IsContainer();
            // In preview such non-container sync entities are built but not attached, the same as
            // the same-name case above.
            var doNotAdd = (IsPreview && isEntityContainer) || doNotAddToParent;

            if (!doNotAdd)
            {
                entity.AddSyncEntity(ldapSyncEntity);

                parent?.ChildSyncEntities.Add(ldapSyncEntity);
            }

            if (isEntityContainer && !doNotAdd)
            {
                // Attached non-container sync entities drop their child list, since nothing is
                // added beneath them.
                ldapSyncEntity.ChildSyncEntities = null;
            }

            // The not-to-be-synced map is checked first and its date wins. The to-be-synced map
            // comes next. A Path in neither keeps the RecentSyncUtc or current time.
            if (!_dbSyncEntitiesMarkNotToBeSync.TryGetValue(ldapSyncEntity.Path, out var lastSyncDate))
            {
                if (!_dbSyncEntitiesMarkToBeSync.TryGetValue(ldapSyncEntity.Path, out lastSyncDate))
                {
                    ldapSyncEntity.LastSyncDate = SyncDef.RecentSyncUtc ?? DateTime.UtcNow;
                    if (!entity.ShouldSync)
                    {
                        Logger.Debug("Since entity " + entity.Name + " should not be sync, also all its syncEnt should not be sync");
                    }
                }
                else
                {
                    ldapSyncEntity.LastSyncDate = lastSyncDate;
                }
            }
            else
            {
                Logger.Debug("SyncEnt: [" + ldapSyncEntity.Path + "] is marked NOT to be sync.");
                ldapSyncEntity.LastSyncDate = lastSyncDate;
            }

            return ldapSyncEntity;
        }

        /// <summary>
        /// Empty in this class. HandleEntry calls it for a container within the allowed depth.
        /// </summary>
        protected virtual void HandleContainerEntry(ILdapObject entry)
        {
        }

        /// <summary>
        /// Empty in this class. HandleEntry calls it when a container is skipped because of depth
        /// or start-node settings.
        /// </summary>
        protected virtual void PushNullContainer()
        {
        }

        /// <summary>
        /// Always a one-element array. Its element is null when no wrapper group exists.
        /// </summary>
        protected virtual LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            return new[] { _wrapperFixedGroupSyncEntity };
        }

        /// <summary>
        /// Empty in this class.
        /// </summary>
        internal virtual void PopContainer(ILdapObject entry)
        {
        }

        /// <summary>
        /// Returns the cached entity for the Dn, or builds one, applies stored marks and reads
        /// required properties. Returns null only when the type can't be resolved. A blank Dn is
        /// replaced with Path first, so that value becomes the cache key and LdapUniqueId.
        /// </summary>
        protected virtual LdapEntity HandleEntity(ILdapObject entry)
        {
            if (entry.Dn.IsNullOrEmpty())
            {
                entry.Dn = entry.Path;
            }

            if (Entities.ContainsKey(entry.Dn))
            {
                return Entities[entry.Dn];
            }

            var entryType = entry.GetLdapEntityType(SyncType, SyncDef);

            if (entryType == null)
            {
                return null;
            }

            var entity = new LdapEntity
            {
                LdapUniqueId = entry.Dn,
                Name = GetEntryName(entry, entryType.Value),
                EntityType = entryType.Value,
                WhenChanged = GetWhenChanged(entry)
            };

            // For Slapd, User maps to the User object type and every other resolved type to
            // UserGroup. Other server types leave it unset here.
            if (SyncDef.Domain.Type == LdapServerType.Slapd)
            {
                switch (entryType)
                {
                    case LdapEntityType.User:
                        entity.BravatiaObjectType = BravaTiaObjectTypes.User;
                        break;

                    default:
                        entity.BravatiaObjectType = BravaTiaObjectTypes.UserGroup;
                        break;
                }
            }

            // An Dn marked '0' from earlier records turns syncing off and keeps its stored date.
            if (_dbEntitiesMarkNotToBeSync.TryGetValue(entity.LdapUniqueId, out var lastSyncDate))
            {
                entity.ShouldSync = false;
                entity.LastSyncDate = lastSyncDate;
            }
            else
            {
                entity.ShouldSync = true;
            }

            // In preview only container entities are cached, so preview objects are rebuilt on
            // each call. Entities with invalid names are never cached.
            if (!IsPreview || entryType.Value.IsContainer())
            {
                if (entity.HasValidName())
                {
                    Entities.Add(entry.Dn, entity);
                }
            }

            if (entity.ShouldSync && entity.HasValidName())
            {
                // Only synced, validly named entities get a fresh date. Marked ones keep the
                // stored date set above.
                entity.LastSyncDate = SyncDef.RecentSyncUtc ?? DateTime.UtcNow;

                if (!entity.EntityType.IsContainer())
                {
                    // Properties are read once per Dn. A repeat for the same Dn only logs.
                    if (!RequiredDirectoryEntryProperties.ContainsKey(entry.Dn))
                    {
                        Dictionary<string, string> userProperties = entry.GetUserProperties(SyncDef, SyncSettings);

                        if (userProperties.Count > 0)
                        {
                            RequiredDirectoryEntryProperties.Add(entry.Dn, userProperties);
                            if (Logger.IsDebugEnabled)
                            {
                                Logger.Debug("Object properties " + entry.Dn + ": " +
                                             string.Join(";", userProperties.Select(p => $"({p.Key}:{p.Value})")));
                            }
                        }
                        else
                        {
                            Logger.Warn("Could not find any of the required properties for entry: " + entry.Dn + ". RequiredDirectoryEntryProperties is null or empty");
                        }
                    }
                    else
                    {
                        Logger.Debug("RequiredDirectoryEntryProperties already contains entry with Path: [" + entry.Dn + "]");
                    }
                }
            }
            else
            {
                Logger.Warn("entity [" + entry.Dn + "] is marked not to be synced or have a blank name field");
            }

            return entity;
        }

        /// <summary>
        /// Picks the display name by entity type and server type, trying attributes in order and
        /// falling back to the name taken from the Dn. For GoogleApps containers, email is tried,
        /// then name, then the Dn. For users on Novell or the default branch there is no Dn
        /// fallback, so a missing attribute gives an empty string.
        /// </summary>
        public string GetEntryName(ILdapObject entry, LdapEntityType type)
        {
            switch (type)
            {
                case LdapEntityType.OrganizationalUnit:
                case LdapEntityType.Organization:
                case LdapEntityType.Container:
                case LdapEntityType.Computer:
                case LdapEntityType.WindowsDomain:
                case LdapEntityType.Group:
                    if (SyncDef.Domain.Type == LdapServerType.Novell)
                    {
                        return entry.GetValue("name") ?? DistinguishedName.ExtractName(entry.Dn);
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.OpenLdap)
                    {
                        return entry.GetStringValue("displayname") ?? DistinguishedName.ExtractName(entry.Dn);
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.GoogleApps)
                    {
                        return entry.GetStringValue("email") ?? entry.GetStringValue("name") ?? DistinguishedName.ExtractName(entry.Dn);
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.Slapd)
                    {
                        // Slapd and Lldap fall back to the last '/'-separated segment of the Dn.
                        // Example: "a/b/team" gives "team".
                        return entry.GetStringValue("name") ?? entry.Dn.Split('/').LastOrDefault() ?? string.Empty;
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.Lldap)
                    {
                        return entry.GetStringValue("name") ?? entry.Dn.Split('/').LastOrDefault() ?? string.Empty;
                    }
                    else
                    {
                        return entry.GetStringValue(SyncDef.ObjectNameAttribute) ?? DistinguishedName.ExtractName(entry.Dn);
                    }
                case LdapEntityType.User:
                    if (SyncDef.Domain.Type == LdapServerType.Novell)
                    {
                        return entry.GetValue(SyncDef.ObjectNameAttribute) ?? string.Empty;
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.GoogleApps)
                    {
                        return entry.GetStringValue("email") ?? entry.GetStringValue("primaryemail") ?? DistinguishedName.ExtractName(entry.Dn);
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.Slapd)
                    {
                        return entry.GetStringValue("login") ?? entry.GetStringValue("email") ?? string.Empty;
                    }
                    else if (SyncDef.Domain.Type == LdapServerType.Lldap)
                    {
                        return entry.GetStringValue("username") ?? entry.Dn.Split('/').LastOrDefault() ?? string.Empty;
                    }
                    else
                    {
                        return entry.GetStringValue(SyncDef.ObjectNameAttribute) ?? string.Empty;
                    }

                default:
                    return DistinguishedName.ExtractName(entry.Dn);
            }
        }

        /// <summary>
        /// Reads whenChanged only for Novell servers, so every other server type gets null. A null
        /// entry gives the current UTC time, which the virtual groups use.
        /// </summary>
        public DateTime? GetWhenChanged(ILdapObject entry)
        {
            if (entry == null)
            {
                return DateTime.UtcNow;
            }

            var whenChanged = "";
            // whenChanged starts as "", so non-Novell servers take the null-or-empty branch below.
            if (SyncDef.Domain.Type == LdapServerType.Novell)
            {
                whenChanged = entry.GetValue("whenChanged");
            }

            if (whenChanged.IsNullOrEmpty())
            {
                return null;
            }

            return Utils.GetDateTimeUtc(whenChanged);
        }

        /// <summary>
        /// A null list leaves all three mark dictionaries empty, so nothing is marked. Distinct
        /// only drops exact path-and-date pairs; the
        /// same path with two dates makes ToDictionary throw.
        /// </summary>
        private void SetSyncEntities(IList<LdapSyncEntityDto> syncEntities)
        {
            if (syncEntities == null)
            {
                _dbSyncEntitiesMarkNotToBeSync = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
                _dbSyncEntitiesMarkToBeSync = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
                _dbEntitiesMarkNotToBeSync = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
                return;
            }

            // Distinct runs on anonymous objects, which compare by value on Path and LastSyncDate
            // together.
            _dbSyncEntitiesMarkNotToBeSync = syncEntities.Where(e => !e.ShouldBeSync)
                .Select(e => new { e.Path, e.LastSyncDate }).Distinct()
                .ToDictionary(e => e.Path, e => e.LastSyncDate, StringComparer.OrdinalIgnoreCase);

            _dbSyncEntitiesMarkToBeSync = syncEntities.Where(e => e.ShouldBeSync).Select(e => new { e.Path, e.LastSyncDate })
                .Distinct().ToDictionary(e => e.Path, e => e.LastSyncDate, StringComparer.OrdinalIgnoreCase);


            // Entities whose ShouldBeSync is '0' are collected into the do-not-sync set; this set
            // decides ShouldSync in HandleEntity.
            _dbEntitiesMarkNotToBeSync = syncEntities.Where(e => e.Entity.ShouldBeSync == '0')
                .Select(e => new { e.Entity.LdapUniqueId, e.Entity.LastSyncDate }).Distinct()
                .ToDictionary(e => e.LdapUniqueId, e => e.LastSyncDate, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates a virtual user group whose unique id and name are both groupName, together with
        /// its sync entity. An optional parent links the sync entity under it.
        /// </summary>
        protected (LdapEntity, LdapSyncEntity) CreateVirtualGroupEntity(string groupName, LdapSyncEntity parentSyncEntity = null)
        {
            var entity = new LdapEntity
            {
                LdapUniqueId = groupName,
                Name = groupName,
                EntityType = LdapEntityType.VirtualGroup,
                BravatiaObjectType = BravaTiaObjectTypes.UserGroup,
                ShouldBeSync = '1',
                WhenChanged = GetWhenChanged(null)
            };

            var syncEntity = CreateSyncEntity(entity, groupName, parentSyncEntity);

            return (entity, syncEntity);
        }

        /// <summary>
        /// Path follows the AddSyncSyncEntity pattern without the Dn part. Example: group "All", no
        /// parent and SyncDefId 7 give "All@Null_@7@VirtualGroup".
        /// </summary>
        private LdapSyncEntity CreateSyncEntity(LdapEntity entity, string groupName, LdapSyncEntity parentSyncEntity = null)
        {
            var groupSync = new LdapSyncEntity
            {
                LastSyncDate = SyncDef.RecentSyncUtc ?? DateTime.UtcNow,
                Path = $"{groupName}@{parentSyncEntity?.Entity?.Name ?? "Null"}_{parentSyncEntity?.Entity?.EntityType}@{SyncDef.SyncDefId}@{entity.EntityType}",
                LdapSyncDef = SyncDef,
                Entity = entity,
                ShouldBeSync = '1'
            };

            // The sync entity is always attached to its entity. The parent link below is set only
            // when a parent is given.
            entity.AddSyncEntity(groupSync);

            if (parentSyncEntity != null)
            {
                groupSync.ParentLdapSyncEntity = parentSyncEntity;
                parentSyncEntity?.ChildSyncEntities.Add(groupSync);
            }

            return groupSync;
        }
    }
}
