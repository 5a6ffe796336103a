/*
 * Contract to start a synchronization for a credential id and read its scan status.
 */
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface ISynchronizeService
{
    Task<SyncResult> SynchronizeAsync(int credentialId);
    Task<ScanStatusDto> GetScanStatus(int credentialId);
}
