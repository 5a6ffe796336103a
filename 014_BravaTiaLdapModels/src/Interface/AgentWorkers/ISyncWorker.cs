using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.Interface.AgentWorkers;

/// <summary>
/// Scans a directory for one sync definition, whole or for one entity.
/// </summary>
public interface ISyncWorker
{
    SyncScanResult Synchronize();
    SyncScanResult SyncAnEntity(int entityId, string entityLdapUniqueId);
}
