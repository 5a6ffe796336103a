/*
 * Declares the sync definition operations: filtered and paginated listing, lookup by id, create,
 * update, reset, single and bulk delete, agent assignment, and checks for name existence and
 * running jobs. Every mutating call except CreateSyncDef, which returns a GenericResponse, returns
 * an ErrorResponse.
 */
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface ISyncDefWorker
    {
        Task<SyncDefListResponse> GetSyncDef(SyncDefFilter filter);
        Task<GenericResponse> CreateSyncDef(CreateSyncDefDto syncDto);
        Task<ErrorResponse> DeleteSync(int syncId);
        Task<ErrorResponse> DeleteSyncDefsAsync(IEnumerable<int> syncIds);
        /// <summary>
        /// Needs both the sync definition id and an agent id.
        /// </summary>
        Task<GenericResponse> CheckRunningJobs(int syncDefId, int agentId);

        Task<GenericResponse> HasAnyJob(int syncDefId);
        Task<List<string>> GetNonDeleteSyncs(SyncDefFilter filter);
        /// <summary>
        /// Returns a DeleteSyncsResponse, unlike the two delete calls, which return an
        /// ErrorResponse.
        /// </summary>
        Task<DeleteSyncsResponse> CheckNonDeleteSyncs(List<int> deleteSyncsList);
        Task<GenericResponse> CheckSyncNameExists(string name);
        /// <summary>
        /// isForExport is required, while filterDto is optional and defaults to null.
        /// </summary>
        Task<SyncDefListResponse> GetSyncDefObjList(bool isForExport, SyncDefFilterDto filterDto = null);
        /// <summary>
        /// For sync list on new UI
        /// </summary>
        /// <param name="filterDto"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        Task<SyncDefListResponse> GetPaginatedSyncDefinitions(SyncDefFilterDto filterDto, PaginatedRequestParameters parameters);
        Task<ErrorResponse> UpdateSyncDef(UpdateSyncDefDto syncDto);
        Task<SyncDefResponse> GetSyncDefById(int syncId);
        Task<ErrorResponse> ResetSync(int syncId);
        Task<ErrorResponse> AssignSyncToAgent(int syncId, int agentId);
    }
}
