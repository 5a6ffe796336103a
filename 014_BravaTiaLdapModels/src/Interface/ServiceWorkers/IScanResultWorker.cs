/*
 * Declares handling of a raw HttpRequest keyed by job id and chunk number, plus a per-job query
 * for missing chunks.
 */
using Microsoft.AspNetCore.Http;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IScanResultWorker
    {
        Task<BaseResponse> ProcessSaveScanResultAsync(HttpRequest request, int jobId, int chunkNumber);
        Task<MissingChunksResponse> GetMissingChunksAsync(int jobId);
    }
}
