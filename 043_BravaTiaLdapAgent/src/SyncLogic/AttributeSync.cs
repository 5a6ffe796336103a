/*
 * Derives a group for each LDAP entry from the values of one or more configured attributes, then
 * links the entry to that group under the wrapper fixed group. GetGroups asks GetGroupName for a
 * name. GetGroupName gets the raw value from BuildGroupName and then either narrows it with a
 * regex or strips a "cn="/"o=" prefix. Entities is keyed by the trimmed name, so entries that
 * share a name reuse one LdapEntity, while each call adds a new LdapSyncEntity to it. Entries with
 * no name fall back to the wrapper group, or to a single null if their DN once produced a name.
 */
using System.Text.RegularExpressions;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using static BravaTia.Ldap.Models.Extensions;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.SyncLogic
{
    public class AttributeSync : SimpleSync
    {
        /// <summary>
        /// Maps an entry DN to the first non-empty group name computed for it, and later names for
        /// that DN are not recorded. GetGroups uses it to tell an entry that once had a group name
        /// from one that never had one.
        /// </summary>
        private readonly Dictionary<string, string> _entityAttributeGroupDictionary = new();
        /// <summary>
        /// Prefixes stripped when no pattern applies, e.g. "cn=Sales" becomes "Sales".
        /// </summary>
        private static readonly string[] AttributesToRemove = new[] { "cn", "o" };

        protected virtual string LdapAttributes
        {
            get => SyncDef.GroupAttribute;
        }

        protected virtual string LdapAttributePattern
        {
            get => SyncDef.GroupAttributePattern;

        }
        protected virtual BravaTiaObjectTypes BravaTiaObjectType => BravaTiaObjectTypes.Group;
        protected virtual LdapEntityType LdapEntityType => LdapEntityType.GroupOfNames;
        /// <summary>
        /// Re-split on every access, e.g. "department;title;" gives ["department", "title"]; the
        /// count of this list decides whether the pattern is used.
        /// </summary>
        private IEnumerable<string> GroupAttributes => LdapAttributes.TrimEnd(';').Split(";");

        public AttributeSync(
            SyncDef def,
            IList<LdapSyncEntityDto> syncEntities,
            LdapService ldapService,
            bool isPreview) :
            base(def, syncEntities, ldapService, isPreview)
        {
            Logger.Debug("AttributeSync with attributes[{0}], entity type [{1}] and pattern [{2}] created for syncDef [{3},{4}] ",
                LdapAttributes, BravaTiaObjectType, LdapAttributePattern, SyncDef.SyncDefId, SyncDef.Name);
        }

        protected override LdapSyncEntity[] GetGroups(ILdapObject entry)
        {
            var groupName = GetGroupName(entry);
            if (!string.IsNullOrEmpty(groupName))
            {
                // The first name wins: a DN already present keeps its earlier value.
                if (!_entityAttributeGroupDictionary.ContainsKey(entry.Dn))
                {
                    _entityAttributeGroupDictionary.Add(entry.Dn, groupName);
                }

                var groupEntity = HandleGroupAttributeEntity(groupName, entry);
                if (groupEntity != null)
                {
                    return new[] { HandleGroupAttributeSyncEntity(groupEntity, groupName) };
                }
            }

            // Reached when the entry yields no name now.
            if (_entityAttributeGroupDictionary.ContainsKey(entry.Dn) && !string.IsNullOrEmpty(_entityAttributeGroupDictionary[entry.Dn]))
            {
                // group attribute wasn't found but was once, but on property was changes to "selected", 
                // creating inconsistent state
                // empty call will cause to delete existing records from syncEntityMapping
                return new LdapSyncEntity[1]; // Array of 1 null, cannot return empty array
            }

            // Entries that never had a group name go under the wrapper fixed group.
            return new[] { _wrapperFixedGroupSyncEntity! };
        }

        /// <summary>
        /// Looks up the trimmed name first, so " Sales " and "Sales" resolve to the same entity;
        /// otherwise it creates one whose LdapUniqueId and Name are both the name. The ContainsKey
        /// check keeps Add from meeting a duplicate key.
        /// </summary>
        private LdapEntity HandleGroupAttributeEntity(string groupName, ILdapObject entry)
        {
            groupName = groupName.Trim();
            if (Entities.ContainsKey(groupName.Trim()))
            {
                return Entities[groupName];
            }
            var entity = new LdapEntity
            {
                LdapUniqueId = groupName,
                Name = groupName,
                EntityType = LdapEntityType,
                BravatiaObjectType = BravaTiaObjectType,
                ShouldBeSync = '1',
                WhenChanged = GetWhenChanged(entry)
            };

            Entities.Add(groupName, entity);

            return entity;
        }

        /// <summary>
        /// Path example: group "Sales", wrapper "Root" of type GroupOfNames, SyncDefId 7 and entity
        /// type GroupOfNames give "Sales@Root_GroupOfNames@7@GroupOfNames". With no wrapper, or a
        /// wrapper whose name equals the group name ignoring case, the path is
        /// "Sales@Null_Null@7@GroupOfNames".
        /// </summary>
        private LdapSyncEntity HandleGroupAttributeSyncEntity(LdapEntity entity, string groupName)
        {
            var parentCategoryName = "Null";
            var parentCategoryType = "Null";
            if (_wrapperFixedGroupSyncEntity != null && _wrapperFixedGroupSyncEntity.Entity.Name.ToLower() != groupName.ToLower())
            {
                parentCategoryName = _wrapperFixedGroupSyncEntity.Entity.Name;
                var parentCategoryEntityType = _wrapperFixedGroupSyncEntity.Entity.EntityType;
                parentCategoryType = parentCategoryEntityType.ToString();
            }

            var result = new LdapSyncEntity
            {
                Path = groupName + "@" + parentCategoryName + "_" + parentCategoryType + "@" + SyncDef.SyncDefId + "@" + entity.EntityType,

                LdapSyncDef = SyncDef,
                Entity = entity,
                ShouldBeSync = '1',
                LastSyncDate = SyncDef.RecentSyncUtc ?? DateTime.UtcNow
            };
            // Links both ways, entity to sync entity here and child to parent below, so either
            // side can be walked.
            entity.AddSyncEntity(result);

            if (_wrapperFixedGroupSyncEntity != null)
            {
                result.ParentLdapSyncEntity = _wrapperFixedGroupSyncEntity;
                _wrapperFixedGroupSyncEntity?.ChildSyncEntities.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Returns the empty or null raw value unchanged when any attribute is missing. A pattern
        /// applies only when exactly one attribute is configured.
        /// </summary>
        public string? GetGroupName(ILdapObject entry)
        {
            var groupName = BuildGroupName(entry);
            if (string.IsNullOrEmpty(groupName))
            {
                Logger.Debug("Group name will set to null since one or more attributes: [{0}] does not exist for entry {1}", LdapAttributes, entry.Dn);
                return groupName;
            }

            var originalGroupName = groupName;
            var pattern = LdapAttributePattern;
            if (pattern != null && pattern.Trim() != "" && GroupAttributes.Count() == 1)
            {
                try
                {
                    var regexPattern = new Regex(pattern);

                    var match = regexPattern.Match(originalGroupName);
                    if (match.Success)
                    {
                        Logger.Debug("No groups in matchedPattern Pattern. taking simple value");
                        // Uses the whole match and ignores capture groups, e.g. pattern "\d+" on
                        // "Dept123" gives "123".
                        groupName = match.Value;
                        Logger.Debug($"Pattern: {pattern} in attribute name: {LdapAttributes} with value: {originalGroupName} result: {groupName}.");
                    }
                    else
                    {
                        // An empty name sends the entry down the no-name branch of GetGroups.
                        groupName = string.Empty;
                        Logger.Debug($"Pattern: {pattern} in attribute name: {LdapAttributes} with value: {originalGroupName} didn't match. Group name will remain empty");
                    }
                }
                catch (Exception ex)
                {
                    // On a regex error, such as an invalid pattern, groupName keeps the raw value
                    // with no prefix stripped.
                    Logger.Error(ex, $"Error matching pattern: {pattern} in attribute name: {LdapAttributes} with value: {originalGroupName}");
                }

            }
            else
            {
                groupName= RemoveAttributeNamePrefix(originalGroupName);

                var message = $"Group name is {groupName}, same as original attribute value (Pattern is not defined)";
                if (GroupAttributes.Count() != 1)
                {
                    message += "as more than 1 attributes are selected";
                }
                Logger.Debug(message);
            }
            return groupName;
        }

        private static string RemoveAttributeNamePrefix(string attributeName)
        {
            // Only the first matching prefix is removed, and StartsWith is case-sensitive, so
            // "CN=Sales" stays as it is.
            var prefix = AttributesToRemove.FirstOrDefault(a => attributeName.StartsWith(a+"="));// ["cn", "o"];
            return !string.IsNullOrWhiteSpace(prefix) ? attributeName.Substring(prefix.Length + 1) : attributeName;
        }

        /// <summary>
        /// Joins the first value of each attribute with "_", e.g. department "Sales" and title
        /// "Lead" give "Sales_Lead". Active Directory reads multi-valued attributes, and other
        /// servers read one string value.
        /// </summary>
        private string BuildGroupName(ILdapObject entry)
        {
            var members = new List<string>();
            foreach (var attribute in GroupAttributes)
            {
                string[] memberValues = SyncDef.Domain.Type == LdapServerType.ActiveDirectory ? entry.GetValues(attribute??"") : new string[]
                    {
                        entry.GetStringValue(attribute??"")
                    };
                var memberValue = memberValues.FirstOrDefault() ?? "";

                if (memberValue.IsNullOrEmpty())
                {
                    // Any missing value aborts the whole name, so no partial name is built from
                    // only some of the attributes.
                    return string.Empty;
                }
                members.Add(memberValue);
            }
            return string.Join("_", members);
        }
    }
}
