/*
 * Outcome of comparing a scan with stored state: new and changed entities, changed and deleted
 * sync entities, and updated properties for each entity. The constructor sets these once through
 * getter-only properties, although the lists and dictionaries themselves stay mutable.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.LdapModels;

namespace BravaTia.Ldap.Models.Class
{
    public class SyncStructureResult
    {
        /// <summary>
        /// The parameter order puts changed sync entities before deleted ones, while the
        /// assignments run the other way, so positional callers must follow the parameter order.
        /// </summary>
        public SyncStructureResult(IList<LdapEntityDto> newEntities,
            IList<LdapEntityDto> changedEntities,
            IList<LdapSyncEntityDto> changedSyncEntities,
            IList<LdapSyncEntityDto> deletedSyncEntities,
            Dictionary<string, Dictionary<string, string>> entitiesUpdatedProperties)
        {
            NewEntities = newEntities;
            ChangedEntities = changedEntities;
            DeletedSyncEntities = deletedSyncEntities;
            ChangedSyncEntities = changedSyncEntities;
            EntitiesUpdatedProperties = entitiesUpdatedProperties;
        }

        public Dictionary<string, Dictionary<string, string>> EntitiesUpdatedProperties { get; }

        public IList<LdapEntityDto> NewEntities { get; }

        public IList<LdapEntityDto> ChangedEntities { get; }

        public IList<LdapSyncEntityDto> ChangedSyncEntities { get; }

        public IList<LdapSyncEntityDto> DeletedSyncEntities { get; }

        /// <summary>
        /// The only settable member; the constructor does not set it, so it is null until assigned.
        /// </summary>
        public SyncJobData JobData { get; set; }
    }
}
