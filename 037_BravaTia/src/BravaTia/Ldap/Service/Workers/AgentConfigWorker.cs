/*
 * Manages LDAP agent records: it reads one agent with the service's own host and port attached,
 * registers, edits, soft-deletes and lists agents, and reports which sync definitions still point
 * at an agent. Each public method builds its response object and calls the agent, sync-definition
 * or domain data layers. On any exception a BaseWorker helper logs it and turns the response into
 * a 500 error instead of throwing. Deletion and admin updates change sync definitions before
 * saving the agent itself, and both then report to the audit worker.
 */
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Net;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;

namespace BravaTia.Ldap.Service.Workers;

public class AgentConfigWorker(ILogger<AgentConfigWorker> logger, 
    ILdapServiceAppConfig appConfig,
    IDalAgent dalAgent, 
    IDalSyncDef dalSyncDef, 
    IDalDomains dalDomains, 
    ILdapServiceConfigFactory ldapServiceConfig, 
    IAuditWorker auditWorker) 
    : BaseWorker(logger, appConfig), IAgentConfigWorker
{
    private readonly IDalAgent _dalAgent = dalAgent;
    private readonly IDalSyncDef _dalSyncDef = dalSyncDef;
    private readonly IDalDomains _dalDomains = dalDomains;
    private readonly ILdapServiceConfigFactory _ldapServiceConfig = ldapServiceConfig;
    private readonly IAuditWorker _auditWorker = auditWorker;
    

    public async Task<AgentConfigResponse> GetAgentAsync(int agentId)
    {
        Logger.LogDebug($"GetAgentAsync: agentId={agentId}");

        var response = new AgentConfigResponse();
        try
        {
            response.Agent = await _dalAgent.GetAgentAsync(agentId);
            var split = _ldapServiceConfig?.Config?.LdapServiceHost?.Split("://");
            response.Agent.LdapServiceHost = split?[1] ?? "";
            // The port falls back to 7026 when the config or its Kestrel section is missing.
            response.Agent.LdapServicePort = _ldapServiceConfig?.Config?.Kestrel?.Port ?? 7026;
        }
        catch (Exception e)
        {
            // Errors become a 500 response with the agent id in the logged text, and the method
            // itself does not throw.
            CreateErrorResponse(response, e, $"{nameof(AgentConfigWorker)}::{nameof(GetAgentAsync)} error.agentId={agentId}");
        }

        return response;
    }

    public async Task<BaseResponse> RegisterNewAgentAsync(LdapAgentConfig agentConfig)
    {
        Logger.LogDebug($"RegisterNewAgentAsync: agentConfig={agentConfig}");

        var response = new BaseResponse();
        try
        {
            // Only a new agent may be registered. Otherwise the throw lands in the catch below,
            // and the caller gets a 500 with HasError set.
            if (!agentConfig.IsNew)
                throw new Exception($"RegisterNewAgentAsync error: agent ID is wrong");
            // A registered agent starts active, stamped with the current UTC time and with alerts
            // on, whatever the request carried for these fields.
            agentConfig.Status = AgentStatus.Active;
            agentConfig.AgentUpdateDate = DateTime.UtcNow;
            agentConfig.AlertEnabled = true;
            // The id assigned by the data layer goes back to the caller as NewObjectId.
            response.NewObjectId = await _dalAgent.AddAgentAsync(agentConfig);

            return response;
        }
        catch (Exception e)
        {
            // Uses WriteErrorResponse because BaseResponse carries a single ErrorMessage rather
            // than a list.
            WriteErrorResponse(response, e, $"{nameof(RegisterNewAgentAsync)} error.agentConfig={agentConfig}");
        }
        
        return response;
    }

    public async Task<ErrorResponse> UpdateAgentAsyncFromAdmin(BaseLdapAgentConfig agentConfigUpdate)
    {
        Logger.LogDebug($"SaveAgentAsyncFromAdmin: agentConfigUpdate={agentConfigUpdate}");

        var response = new ErrorResponse();
        try
        {
            // The stored record is loaded first so UpdateAgentAsync can merge only the supplied
            // fields into it.
            var agentDbConfig = await _dalAgent.GetAgentAsync(agentConfigUpdate.AgentId);
            
            await UpdateAgentAsync(agentConfigUpdate, agentDbConfig);
        }
        catch (Exception e)
        {
            // The caller sees only the generic message, while the full text with the request goes
            // to the log.
            CreateErrorResponse(response, e, $"SaveAgentAsyncFromAdmin error: agentConfig = {agentConfigUpdate}", 
                "Error save agent configuration");
        }

        return response;
    }

    public async Task<ErrorResponse> DeleteAgentAsync(int deleteAgentId, int newAgentId)
    {
        //'newAgentId'  will be specified if there are syncs that belong to this agent

        var strNewAgentId = newAgentId == 0 ? "" : $"New agentId={newAgentId}";
        // With deleteAgentId 3 and newAgentId 5 this logs "deleteAgentId=3.New agentId=5". With
        // newAgentId 0 the suffix is empty.
        Logger.LogDebug($"DeleteAgentAsync: deleteAgentId={deleteAgentId}.{strNewAgentId}");

        var response = new ErrorResponse();
        try
        {
            var agent = await _dalAgent.GetAgentAsync(deleteAgentId);
            // Syncs are handled before the agent is touched. When they cannot be moved, this fills
            // the response with a 409, and the agent keeps its status.
            await HandleAgentSyncs(deleteAgentId, newAgentId, response);

            if (response.HasError)
                return response;

            //we don't really delete the agent from DB, it is only marked as deleting
            agent.Status = AgentStatus.Deleting;
            // The audit call after the save only logs its own failures, so a failed audit does not
            // turn a completed delete into an error.
            await _dalAgent.SaveAgentAsync(agent);

            await _auditWorker.HandleAuditEventAsync(AuditEvents.AgentDeleted, $"Deleted Agent Id: {deleteAgentId}.{strNewAgentId}");
        }
        catch (Exception e)
        {
            CreateErrorResponse(response, e, $"Error DeleteAgentAsync.deleteAgentId={deleteAgentId}.{strNewAgentId}");
        }

        return response;
    }

    private async Task HandleAgentSyncs(int deleteAgentId, int newAgentId, ErrorResponse response)
    {
        // Filters sync definitions by an agent object that holds only the id being deleted.
        var syncs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter { Agent = new LdapAgentConfig {AgentId = deleteAgentId} });
        if (syncs == null || !syncs.Any())
            return;

        //we need to update syncs with the new id
        LdapAgentConfig newAgent = newAgentId==0 ? null : await _dalAgent.GetAgentAsync(newAgentId);

        // Names are collected only when there is no replacement agent. With newAgentId 0, or if
        // that lookup returns null, every sync lands here and none is updated.
        var syncsName = new List<string>();
        foreach (var sync in syncs)
        {
            if (newAgent == null)
            {
                syncsName.Add(sync.Name);
                continue;
            }
            // With a replacement, each sync is pointed at it and saved on its own.
            sync.Agent = newAgent;
            await _dalSyncDef.UpdateSyncDef(sync);
        }

        if (!syncsName.Any())
            return;
        
        // These fields match what CreateErrorStatusResponse would set with Conflict.
        // DeleteAgentAsync then checks HasError and stops before the status change.
        response.ErrorMessages = new List<string>{$"Error delete agent {deleteAgentId} since it has syncs"};
        response.ErrorType = ResponseErrorType.ValidationError;
        response.ErrorStatusCode = HttpStatusCode.Conflict; //409 - conflict, so UI will handle it
    }
    
    public async Task<AgentsResponse> GetAgentsAsync(int domainId = 0)
    {
        Logger.LogDebug("GetAgentsAsync start");
        var response = new AgentsResponse();
        try
        {
            // Domain id 0 passes a null domain to the data layer, and any other id is first
            // resolved to its domain record.
            if (domainId == 0)
                response.Agents = await _dalAgent.GetAgentsExtendedAsync(null);
            else
            {
                //get specific domain
                var dir = await GetLdapDomain(domainId);
                response.Agents = await _dalAgent.GetAgentsExtendedAsync(dir);
            }
        }
        catch (Exception e)
        {
            CreateErrorResponse(response, e, "GetAgentsAsync error", "Error getting list of Ldap agents");
        }
        finally
        {
            // Runs on success and on failure alike.
            Logger.LogDebug($"GetAgentsAsync finish. Agents={response.Agents}");
        }

        return response;
    }
    
    public async Task<AgentsResponse> GetPaginatedAgentsAsync(PaginatedRequestParameters parameters, int domainId)
    {
        Logger.LogDebug($"GetPaginatedAgentsAsync started.");
        var response = new AgentsResponse();
        try
        {
            // Paging and the domain filter are both left to the data layer.
            response.PaginatedAgents = await _dalAgent.GetPaginatedAgentsExtendedAsync(parameters, domainId);
        }
        catch (Exception e)
        {
            CreateErrorResponse(response, e, "GetPaginatedAgentsAsync error", "Error getting list of Ldap agents");
        }
        finally
        {
            Logger.LogDebug($"GetPaginatedAgentsAsync finish. Agents={response.Agents}");
        }

        return response;
    }

    public async Task<DeleteAgentSyncsResponse> CheckAgentSyncs(int agentId)
    {
        Logger.LogDebug($"CheckAgentSyncs started. agentId = {agentId}");
        var response = new DeleteAgentSyncsResponse();

        try
        {
            // Unlike HandleAgentSyncs, the filter here uses the full stored agent object.
            var agent = await _dalAgent.GetAgentAsync(agentId);
            //Check agent to sync
            var syncs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter { Agent = agent });
            // With no syncs, NonDeleteSyncs stays unset, and the response carries no names.
            if (syncs == null || !syncs.Any())
                return response;
            
            response.NonDeleteSyncs = new List<string>();

            foreach (var sync in syncs)
                response.NonDeleteSyncs.Add(sync.Name);
        }
        catch (Exception e)
        {
            CreateErrorResponse(response, e, $"CheckAgentSyncs error. agentId={agentId}");
        }

        return response;
    }
    
    /// <summary>
    /// Private functions
    /// </summary>

    private async Task<LdapDomain> GetLdapDomain(int domainId)
    {
        // Returns null for id 0 without calling the data layer.
        return domainId == 0 ? null : await _dalDomains.GetDomainAsync(domainId);
    }

    private async Task UpdateAgentAsync(BaseLdapAgentConfig agentConfigUpdate, LdapAgentConfig agentDbConfig)
    {
        // A missing stored agent throws, and UpdateAgentAsyncFromAdmin reports that as a 500 with
        // its generic message.
        if (agentDbConfig == null)
            throw new Exception($"Agent {agentConfigUpdate.AgentId} is not exists in DB");

        // Sync alerts change only when the request sets AlertEnabled to a value different from the
        // stored one. For example, stored true and request false calls SetSyncDefAlertByAgentId
        // with false before the agent is saved.
        if (agentConfigUpdate.AlertEnabled != null && agentConfigUpdate.AlertEnabled != agentDbConfig.AlertEnabled)
            await _dalSyncDef.SetSyncDefAlertByAgentId(agentConfigUpdate.AgentId, agentConfigUpdate.AlertEnabled.Value);

        //update config from UI - we don't allow to change host and port
        agentDbConfig.AgentName = agentConfigUpdate.AgentName ?? agentDbConfig.AgentName;
        // Null fields keep the stored value, so a request carrying only AgentName leaves the rest
        // unchanged. Host and port are never copied.
        agentDbConfig.AgentDescription = agentConfigUpdate.AgentDescription ?? agentDbConfig.AgentDescription;
        agentDbConfig.Status = agentConfigUpdate.Status ?? agentDbConfig.Status;
        agentDbConfig.AlertEnabled = agentConfigUpdate.AlertEnabled ?? agentDbConfig.AlertEnabled;
        // RequestIntervalSec is a plain number, so 0 means not supplied: request 0 with stored 60
        // keeps 60, and request 30 sets 30.
        agentDbConfig.RequestIntervalSec = agentConfigUpdate.RequestIntervalSec != 0 ? 
            agentConfigUpdate.RequestIntervalSec : agentDbConfig.RequestIntervalSec;
        agentDbConfig.AllowParallel = agentConfigUpdate.AllowParallel ?? agentDbConfig.AllowParallel;
        agentDbConfig.LogLevel = agentConfigUpdate.LogLevel ?? agentDbConfig.LogLevel;
        
        //save
        await _dalAgent.SaveAgentAsync(agentDbConfig);

        // The audit text embeds the agent as merged and saved.
        await _auditWorker.HandleAuditEventAsync(AuditEvents.AgentUpdated, $"Agent Updated: {agentDbConfig}");
    }
}
