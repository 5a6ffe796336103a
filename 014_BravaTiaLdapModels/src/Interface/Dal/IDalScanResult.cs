/*
 * Declares storage for scan results kept in numbered chunks per job: save, read and delete by job
 * id, a chunk count, the missing chunk numbers for a given total, and a test for one chunk.
 */
using BravaTia.Ldap.Models.Class;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalScanResult
{
    Task SaveScanResultAsync(ScanResultData data);
    Task<IList<ScanResultData>> GetScanResultDataAsync(int jobId);
    Task DeleteScanResultByJobIdAsync(int jobId);
    Task<int> GetScanResultChunksNumberAsync(int jobId);
    Task<List<int>> GetMissingChunksAsync(int jobId, int totalChunks);
    Task<bool> ChunkAlreadyExists(int jobId, int chunkNumber);
}
