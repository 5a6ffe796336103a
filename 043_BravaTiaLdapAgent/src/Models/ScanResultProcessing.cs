/*
 * Trims a sync scan before it is uploaded, using the Service's list of entities it already holds.
 * ProcessSyncScanResult matches scanned and known entities by LdapUniqueId, ignoring case. It
 * fills DeletedEntities and removes entities whose change time and parents are unchanged.
 * CheckIsEmptyScanResult then tells whether anything is left to send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Agent.Models
{
    /// <summary>
    /// Prepares a scan result for upload: with delta on, entities the Service already holds
    /// unchanged are left out and those it holds but the scan no longer found are listed as deleted.
    /// </summary>
    public class ScanResultProcessing
    {
        private readonly string _jobName;
        private readonly Logger _logger;

        public ScanResultProcessing(string jobName, Logger logger)
        {
            _jobName = jobName;
            _logger = logger;
        }

        public void ProcessSyncScanResult(SyncDef syncDef, SyncScanResult scanResult, ChangedEntityResponse changedEntities, bool oneEntitySync)
        {
            // Only known entities with an id and a parent for this sync definition count; when an
            // id appears more than once, in any casing, the first entry is kept.
            var known = (changedEntities?.Entities ?? new List<ChangedEntity>())
                .Where(c => c.LdapUniqueId != null && c.ParentEntitiesDns?.Any(p => p.SyncDefId == syncDef.SyncDefId) == true)
                .GroupBy(c => c.LdapUniqueId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            var scanned = new HashSet<string>(scanResult.Entities.Select(e => e.LdapUniqueId), StringComparer.OrdinalIgnoreCase);

            // With oneEntitySync set, DeletedEntities is left as it was.
            if (!oneEntitySync)
            {
                scanResult.DeletedEntities = known.Keys.Where(id => !scanned.Contains(id)).ToList();
            }

            // An entity is left out only when both change times are non-null and equal and its
            // parent set matches. The list is built first because the collection can't change
            // while it is being enumerated.
            var unchanged = scanResult.Entities.Where(e => e.LdapUniqueId != null && known.TryGetValue(e.LdapUniqueId, out var c)
                                                            && c.WhenChanged != null && c.WhenChanged == e.WhenChanged
                                                            && SameParents(e, c, syncDef.SyncDefId)).ToList();
            foreach (var entity in unchanged)
            {
                scanResult.Entities.Remove(entity);
            }

            _logger.Info($"For job {_jobName}: {unchanged.Count} unchanged entities left out, {scanResult.Entities.Count} to send, " +
                         $"{scanResult.DeletedEntities?.Count ?? 0} deleted");
        }

        public bool CheckIsEmptyScanResult(SyncScanResult scanResult)
        {
            // A null list counts as empty.
            var isEmpty = (scanResult.Entities == null || scanResult.Entities.Count == 0) &&
                          (scanResult.DeletedEntities == null || scanResult.DeletedEntities.Count == 0);
            if (isEmpty)
            {
                _logger.Info($"For job {_jobName}: scan result is empty, nothing will be sent");
            }

            return isEmpty;
        }

        private static bool SameParents(BravaTia.Ldap.Models.LdapModels.LdapEntity entity, ChangedEntity changed, int syncDefId)
        {
            // A missing parent maps to an empty string, which matches a known parent whose DN is
            // null. ParentEntitiesDns is non-null here because the known filter required it.
            var scannedParents = entity.SyncEntities
                .Select(s => s.ParentLdapSyncEntity?.Entity?.LdapUniqueId ?? string.Empty);
            var knownParents = changed.ParentEntitiesDns
                .Where(p => p.SyncDefId == syncDefId)
                .Select(p => p.ParentEntityDn ?? string.Empty);
            // Case is ignored and duplicates collapse, so scanned parents {"A", "a"} equal known
            // parents ["A"].
            return new HashSet<string>(scannedParents, StringComparer.OrdinalIgnoreCase).SetEquals(knownParents);
        }
    }
}
