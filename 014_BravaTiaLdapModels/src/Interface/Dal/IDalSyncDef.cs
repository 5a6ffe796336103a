/*
 * Declares sync-definition data access: filtered reads as entities, DTO projections or pages, add
 * and update returning an int, several delete scopes, job-state checks, name lookup, and
 * attribute-list setting.
 */
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalSyncDef
{
    Task<IList<SyncDef>> GetSyncDefList(SyncDefFilter filter);
    /// <summary>
    /// The same SyncDefFilter drives the entity list, this projected list and, together with paging
    /// parameters, the paged list.
    /// </summary>
    Task<IList<GetSyncDefDto>> GetProjectedSyncDefList(SyncDefFilter syncDefFilter);
    Task<PaginatedList<GetSyncDefDto>> GetPaginatedSyncDefList(SyncDefFilter syncDefFilter, PaginatedRequestParameters parameters);
    Task<int> AddNewSyncDef(SyncDef sync);
    Task<SyncDef> GetSyncDefById(int id);
    bool Any(Expression<System.Func<SyncDef, bool>> expression);
    Task DeleteSyncDefAsync(int syncDefId);
    /// <summary>
    /// Delete is overloaded to accept either an id or a SyncDef instance.
    /// </summary>
    Task DeleteSyncDefAsync(SyncDef syncDef);
    Task DeleteMultipleSyncDefsAsync(IEnumerable<int> syncIds);
    Task<int> UpdateSyncDef(SyncDef sync);
    Task DeleteSyncDefByDomainId(int domainId);
    /// <summary>
    /// These job checks each take one definition id and answer with a bool, distinguishing running
    /// jobs, non-delete jobs, sync-now jobs and any jobs.
    /// </summary>
    Task<bool> HasRunningJobs(int syncDefId);
    Task SetSyncDefAlertByAgentId(int agentId, bool enabled);
    Task<bool> SyncHasNonDeleteJobs(int syncDefId);
    Task<bool> SyncHasSyncNowJobs(int syncDefId);
    Task DeleteAllSyncDef();
    Task<SyncDef> GetSyncDefByName(string name);
    Task<bool> HasAnyJobs(int syncDefId);
    Task SetAttributesList(SyncDef sync);
}
