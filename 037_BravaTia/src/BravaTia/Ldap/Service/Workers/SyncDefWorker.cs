/*
 * Application-level operations on sync definitions for the LDAP service: listing, lookup, create,
 * update, delete, agent assignment and reset. Most public methods create their response object,
 * call the data-access interfaces and, on any exception, fill that response through the base
 * CreateErrorResponse instead of throwing, so callers inspect the response rather than catching.
 * Incoming DTOs and filters are converted with AutoMapper before reaching the data layer. Domain
 * and agent references on a definition are reloaded by id from their own data-access interfaces.
 * Deletion checks build on GetNonDeleteSyncs, which asks the data layer, definition by definition,
 * whether jobs still block deletion.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.DTOs.SyncDefinitions;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Service.Workers
{
    /// <summary>
    /// Logger and CreateErrorResponse come from BaseWorker; the constructor only stores its
    /// injected dependencies, and the worker keeps no mutable state of its own between calls.
    /// </summary>
    public class SyncDefWorker : BaseWorker, ISyncDefWorker
    {
        private readonly IDalSyncDef _dalSyncDef;
        private readonly IDalAgent _dalAgent;
        private readonly IDalEntity _dalEntity;
        private readonly IDalDomains _dalDomains;
        private readonly IMapper _mapper;
        
        public SyncDefWorker(ILogger<SyncDefWorker> logger, ILdapServiceAppConfig appConfig, IDalSyncDef dalSyncDef, 
                             IDalAgent dalAgent, IDalEntity dalEntity, IDalDomains dalDomains, IMapper mapper) : base(logger, appConfig)
        {
            _dalSyncDef = dalSyncDef;
            _dalAgent = dalAgent;
            _dalEntity = dalEntity;
            _dalDomains = dalDomains;
            _mapper = mapper;
        }
        
        /// <summary>
        /// Loads the definitions matching the optional filter, then removes any that have sync-now
        /// jobs through GetFilteredSyncDefList, which costs one extra data-layer query per loaded
        /// definition.
        /// </summary>
        public async Task<SyncDefListResponse> GetSyncDef(SyncDefFilter filter = null)
        {
            var response = new SyncDefListResponse();

            try
            {
                var syncDefList = await _dalSyncDef.GetSyncDefList(filter);
                response.Items = await GetFilteredSyncDefList(syncDefList);
                Logger.LogDebug($"SyncDefWorker: finish GetSyncDef. {response.Items.Count} items returned");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"GetSyncDefAsync error: request={filter}", "Error get sync definitions");
            }

            return response;
        }

        public async Task<SyncDefResponse> GetSyncDefById(int syncId)
        {
            var response = new SyncDefResponse();

            try
            {
                var filter = new SyncDefFilter { SyncDefId = syncId};
                var syncDefList = await _dalSyncDef.GetProjectedSyncDefList(filter);
                // First throws when no definition matches syncId; the catch turns that into an
                // error response, so an unknown id produces an error rather than a null Sync.
                response.Sync = syncDefList.First();
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"GetSyncDefById error: syncId={syncId}", "Error get sync def");
            }

            return response;
        }
        
        /// <summary>
        /// isForExport chooses the shape of the result: full entities mapped to ExportItemDtos, or
        /// the data layer's projected list placed in ItemDtos; only one of the two properties is
        /// filled.
        /// </summary>
        public async Task<SyncDefListResponse> GetSyncDefObjList(bool isForExport, SyncDefFilterDto filterDto = null)
        {
            var response = new SyncDefListResponse();

            try
            {
                var filter = _mapper.Map<SyncDefFilter>(filterDto);
                
                if (isForExport)
                {
                    var syncDefList = await _dalSyncDef.GetSyncDefList(filter);
                    response.ExportItemDtos = _mapper.Map<IList<ExportSyncDefDto>>(syncDefList);
                }
                else
                {
                    response.ItemDtos = await _dalSyncDef.GetProjectedSyncDefList(filter);
                }
                
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"GetSyncDefObjList error: request={filterDto}", "Error get sync definitions");
            }

            return response;
        }

        public async Task<SyncDefListResponse> GetPaginatedSyncDefinitions(SyncDefFilterDto filterDto, PaginatedRequestParameters parameters)
        {
            var response = new SyncDefListResponse();

            try
            {
                var filter = _mapper.Map<SyncDefFilter>(filterDto);
                // Only the filter is converted; the paging parameters go to the data layer
                // unchanged.
                response.PaginatedItems = await _dalSyncDef.GetPaginatedSyncDefList(filter, parameters);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"GetPaginatedSyncDefinitions error: request={filterDto}", "Error get sync definitions");
            }

            return response;
        }

        public async Task<GenericResponse> CreateSyncDef(CreateSyncDefDto syncDto)
        {
            Logger.LogDebug($"CreateSyncDef: sync={syncDto}");

            var response = new GenericResponse();

            try
            {
                // After mapping, Domain and Agent are replaced with records loaded by the ids in
                // the DTO, so the saved definition points at data-layer objects; IntVal receives
                // whatever AddNewSyncDef returns.
                var newSyncDef = _mapper.Map<SyncDef>(syncDto);
                
                newSyncDef.Domain = await GetDomainForSyncDef(syncDto.DomainId);
                newSyncDef.Agent = await GetAgentForSyncDef(syncDto.AgentId);

                response.IntVal = await _dalSyncDef.AddNewSyncDef(newSyncDef);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"CreateSyncDef error: sync={syncDto}", "Error create sync definition");
            }

            return response;
        }

        public async Task<ErrorResponse> UpdateSyncDef(UpdateSyncDefDto syncDto)
        {
            var response = new ErrorResponse();
            try
            {
                // The stored entity is loaded first and the DTO is mapped onto it in place, so
                // properties the mapping does not set keep their stored values.
                var sync = await _dalSyncDef.GetSyncDefById(syncDto.SyncDefId);
                _mapper.Map<UpdateSyncDefDto, SyncDef>(syncDto, sync);

                // A DomainId or AgentId of 0 means keep the current reference; any other value
                // reloads that reference by id.
                if (syncDto.DomainId != 0)
                {
                    sync.Domain = await GetDomainForSyncDef(syncDto.DomainId);

                    // For a GoogleApps domain, a null or empty StartNodePath in the request is
                    // stored as an empty string, whatever value the mapping left there.
                    if (sync.Domain.Type == BravaTia.Ldap.Models.Enum.LdapServerType.GoogleApps
                        && string.IsNullOrEmpty(syncDto.StartNodePath))
                    {
                        sync.StartNodePath = "";
                    }
                }

                // Checked after mapping, so every definition of type GroupWrapperFixGroups is
                // saved with no WrapperFixGroupName, whatever the request carried.
                if(sync.SyncType == BravaTia.Ldap.Models.Enum.SyncType.GroupWrapperFixGroups)
                {
                    sync.WrapperFixGroupName = null;
                }

                if (syncDto.AgentId != 0)
                {
                    sync.Agent = await GetAgentForSyncDef(syncDto.AgentId);
                }

                await _dalSyncDef.UpdateSyncDef(sync);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"UpdateSyncDef error: sync={syncDto}", "Error update sync definition");
            }

            return response;
        }

        public async Task<GenericResponse> CheckSyncNameExists(string name)
        {
            var response = new GenericResponse();

            try
            {
                // Both sides are lowercased before comparing, so "Sales" and "sales" count as the
                // same name and BoolVal is true.
                response.BoolVal = _dalSyncDef.Any(d => d.Name.ToLower() == name.ToLower());
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"CheckSyncNameExists error: name={name}", "Error check sync name");
            }

            return response;
        }

        public async Task<ErrorResponse> DeleteSync(int syncId)
        {
            Logger.LogDebug($"DeleteSync: syncId={syncId}");

            var response = new ErrorResponse();
     
            try
            {
                 await _dalSyncDef.DeleteSyncDefAsync(syncId);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"DeleteSyncAsync error. syncId={syncId}", "Error delete sync definitions");
            }

            return response;
        }

        public async Task<ErrorResponse> DeleteSyncDefsAsync(IEnumerable<int> syncIds)
        {
            var response = new ErrorResponse();

            try
            {
                await _dalSyncDef.DeleteMultipleSyncDefsAsync(syncIds);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"DeleteSyncDefsAsync error. delete list = {syncIds}", "Unable to delete sync defs.");
            }

            return response;
        }

        public async Task<DeleteSyncsResponse> CheckNonDeleteSyncs(List<int> deleteSyncsList)
        {
            // The joined id list is built before the try block so the catch can include it in the
            // error log.
            var strDeleteList = string.Join(",", deleteSyncsList);
            Logger.LogDebug("CheckNonDeleteSyncs: DeleteList=" + strDeleteList);

            var response = new DeleteSyncsResponse();
            try
            {
                // Checks only the ids passed in, one definition at a time.
                var nonDeleteSyncs = new List<string>();
                // Each id runs its own filtered query. For example, three ids cost three
                // definition queries, plus one job check per definition found.
                foreach (var syncId in deleteSyncsList)
                {
                    foreach (var name in await GetNonDeleteSyncs(new SyncDefFilter { SyncDefId = syncId }))
                    {
                        if (!nonDeleteSyncs.Contains(name))
                        {
                            nonDeleteSyncs.Add(name);
                        }
                    }
                }

                // With nothing blocking deletion, the response returns early and NonDeleteSyncs
                // stays unassigned rather than becoming an empty list. Example: for ids [3, 5],
                // where only 5 has blocking jobs and is named "HR", the result is ["HR"].
                if (nonDeleteSyncs == null || nonDeleteSyncs.Count == 0)
                {
                    return response;
                }

                response.NonDeleteSyncs = new List<string>();
                
                foreach (string nonDelSync in nonDeleteSyncs)
                { // формируем список имен синхронизаций, которые нельзя удалять
                    response.NonDeleteSyncs.Add(nonDelSync);
                }
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, "CheckNonDeleteSyncs error. DeleteList=" + strDeleteList, "Error check non-delete sync definitions");
            }

            return response;
        }
        
        /// <summary>
        /// This public method has no catch, so data-layer exceptions reach the caller;
        /// CheckNonDeleteSyncs wraps it in its own try. Names are deduplicated, so two definitions
        /// sharing a name appear once.
        /// </summary>
        public async Task<List<string>> GetNonDeleteSyncs(SyncDefFilter filter)
        {
            var syncList = new List<string>();
            var syncDefList = await _dalSyncDef.GetSyncDefList(filter);

            foreach (var sync in syncDefList)
            {
                var hasNonDeleteJobs = await _dalSyncDef.SyncHasNonDeleteJobs(sync.SyncDefId);
                if (hasNonDeleteJobs && !syncList.Contains(sync.Name))
                {
                    syncList.Add(sync.Name);
                }
            }

            return syncList;
        }

        public async Task<GenericResponse> CheckRunningJobs(int syncDefId, int agentId = 0)
        {
            // strAgent is empty when agentId is 0, so the log line then shows only the definition
            // id.
            var strAgent = agentId != 0 ? $"agentId={agentId}" : string.Empty;
            Logger.LogDebug($"CheckRunningJobs: syncDefId={syncDefId} {strAgent}");

            var response = new GenericResponse();
            try
            {
                response.BoolVal = await _dalSyncDef.HasRunningJobs(syncDefId);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"CheckRunningJobs error. syncDefId={syncDefId} {strAgent}", "");
            }

            return response;
        }

        public async Task<GenericResponse> HasAnyJob(int syncDefId)
        {
            var response = new GenericResponse();
            try
            {
                Logger.LogDebug($"JobCheck: syncId={syncDefId}");
                // Asks about jobs of any kind for the definition, unlike CheckRunningJobs, which
                // asks the data layer only about running ones.
                response.BoolVal = await _dalSyncDef.HasAnyJobs(syncDefId);

                Logger.LogInformation(response.BoolVal == true ? $"SyncID {syncDefId} has job." : $"SyncID {syncDefId} doesn't have any job.");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"CheckJob error. syncDefId={syncDefId}", "");
            }

            return response;
        }

        public async Task<ErrorResponse> AssignSyncToAgent(int syncId, int agentId)
        {
            Logger.LogDebug($"AssignSyncToAgent: syncId={syncId}, agentId = {agentId}");

            var response = new ErrorResponse();
            try
            {
                var sync = await _dalSyncDef.GetSyncDefById(syncId);
                // The agent reference is a new object carrying only AgentId. No agent record is
                // loaded or checked here, so how the assignment is stored is left to
                // UpdateSyncDef.
                sync.Agent = new Models.Config.LdapAgentConfig { AgentId = agentId };
                await _dalSyncDef.UpdateSyncDef(sync);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"AssignSyncToAgent error. syncId={syncId}, agentId ={agentId}", "Error assigning sync definitions to LdapAgent");
            }
            return response;
        }

        public async Task<ErrorResponse> ResetSync(int syncId)
        {
            Logger.LogDebug($"ResetSync: syncId={syncId}");

            var response = new ErrorResponse();
            try
            {
                // The entity-side reset runs first. Only if it succeeds is the definition reloaded
                // and saved with UpdateDate set to the current UTC time, so a failed reset leaves
                // the definition untouched.
                await _dalEntity.ResetSyncDef(syncId);
                var sync = await _dalSyncDef.GetSyncDefById(syncId);
                sync.UpdateDate = DateTime.UtcNow;
                await _dalSyncDef.UpdateSyncDef(sync);
                
                Logger.LogDebug($"Changed UpdateDate for syncId={syncId} while resetting");
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, $"ResetSync error. syncId={syncId}", "Error reset sync");
            }
            return response;
        }

        private async Task<Models.Config.LdapAgentConfig> GetAgentAndValidate(int agentId)
        {
            // Ids of 0 or below are rejected before any query. The agent must then exist and have
            // status Synced, and each failure throws a plain Exception whose message names the
            // agent id.
            if (agentId <= 0) throw new Exception($"Agent ID {agentId} is wrong");

            var sqlAgent = await _dalAgent.GetAgentAsync(agentId);
            if (sqlAgent == null)
            {
                throw new Exception($"Agent {agentId} is not exists in DB");
            }

            if (sqlAgent.Status != Models.Enum.AgentStatus.Synced)
            {
                throw new Exception($"Agent {agentId} has status {sqlAgent.Status}. Sync can't be assigned");
            }

            return sqlAgent;
        }

        private async Task<IList<SyncDef>> GetFilteredSyncDefList(IList<SyncDef> originalList)
        {
            // Keeps only definitions for which SyncHasSyncNowJobs is false, in their original
            // order; an empty input returns an empty list without querying.
            var filteredList = new List<SyncDef>();
            foreach (var syncDef in originalList)
            {
                var hasNonDeletedSyncJob = await _dalSyncDef.SyncHasSyncNowJobs(syncDef.SyncDefId);
                if (!hasNonDeletedSyncJob)
                {
                    filteredList.Add(syncDef);
                }
            }
            return filteredList;
        }

        /// <summary>
        /// Plain pass-throughs that CreateSyncDef and UpdateSyncDef use to reload referenced agent
        /// and domain records by id; the result is returned exactly as the data layer gives it.
        /// </summary>
        private async Task<Models.Config.LdapAgentConfig> GetAgentForSyncDef(int agentId)
        {
            return await _dalAgent.GetAgentAsync(agentId);
        }

        private async Task<Models.Class.LdapDomain> GetDomainForSyncDef(int domainId)
        {
            return await _dalDomains.GetDomainAsync(domainId);
        }
    }
}
