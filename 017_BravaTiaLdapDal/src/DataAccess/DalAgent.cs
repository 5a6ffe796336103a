/*
 * Reads and writes LDAP agent configurations through the generic base-class helpers, and adds
 * counts taken from the sync-definition data access. GetAgentAsync and GetAgentsExtendedAsync
 * first load agents and then query sync definitions once per agent to fill SyncCount and
 * DomainCount. When a domain is given, the agent list is built from that domain's sync definitions
 * instead. Paging is handed to the base class together with an agent-specific request handler, a
 * projection DTO and the injected mapper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Agents;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalAgent : DalBase, IDalAgent
    {
        private readonly IDalSyncDef _dalSyncDef;
        private readonly IMapper _mapper;

        public DalAgent(ILogger<DalAgent> logger, SessionFactoryBuilder applicationSession, IDalSyncDef dalSyncDef, IMapper mapper) : base(logger, applicationSession)
        {
            _dalSyncDef = dalSyncDef;
            _mapper = mapper;
        }

        public async Task<int> AddAgentAsync(LdapAgentConfig agent)
        {
            return await InsertObjectAsync(agent);
        }

        public async Task SaveAgentAsync(LdapAgentConfig agent)
        {
            // The UTC update time is set before the upsert, so every save through this method
            // refreshes it.
            agent.AgentUpdateDate = System.DateTime.UtcNow;

            await UpsertObjectAsync(agent);
        }

        public async Task<IList<LdapAgentConfig>> GetAgentsAsync(int agentId = 0, bool waitingForApprove = false, List<Expression<System.Func<LdapAgentConfig, bool>>> condition = null)
        {
            // A list passed in by the caller is used as is and has the extra conditions appended
            // to it; an agentId of 0 adds no id filter, so GetAgentsAsync() returns every agent.
            var conditions = condition ?? new List<Expression<System.Func<LdapAgentConfig, bool>>>();

            if (agentId != 0)
                conditions.Add(a => a.AgentId == agentId);
            if (waitingForApprove)
                conditions.Add(a => a.Status == AgentStatus.WaitingForApproval);

            return await GetObjectsListAsync<LdapAgentConfig>(conditions);
        }

        public async Task<LdapAgentConfig> GetAgentAsync(int agentId)
        {
            // An agentId of 0 applies no filter, so in that case the first agent of the whole
            // result is returned.
            var agents = await GetAgentsAsync(agentId);
            
            var agent = agents.FirstOrDefault();

            if (agent == null)
                return null;

            // A filter that carries only the agent id selects that agent's sync definitions.
            // SyncCount is how many there are, and DomainCount is the number of distinct domain
            // ids among them; three definitions over domains 1, 1 and 4 give 3 and 2.
            var syncDefs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter {  Agent = new LdapAgentConfig { AgentId = agent.AgentId } });

            agent.SyncCount = syncDefs.Count;

            agent.DomainCount = syncDefs.Select(x => x.Domain.DomainId).Distinct().ToList().Count;

            return agent;
        }

        public async Task<IEnumerable<LdapAgentConfig>> GetAgentsByIdAsync(List<int> agentsList)
        {
            // All agents are loaded and then filtered in memory; the result is a lazy sequence,
            // evaluated when the caller enumerates it.
            return (await GetObjectsListAsync<LdapAgentConfig>()).Where(a => agentsList.Contains(a.AgentId));
        }

        public async Task<int> DeleteAgentAsync(List<int> deleteList)
        {
            // The literals name the agents table and its key column for the base delete-by-id
            // helper.
            return await DeleteObjectsByIdAsync(deleteList, "t_agents", "AgentId");
        }

        public bool Any(Expression<System.Func<LdapAgentConfig, bool>> expression)
        {
            return ObjectExists(expression);
        }


        public async Task<IList<LdapAgentConfig>> GetAgentsExtendedAsync(LdapDomain domain = null)
        {
            // With a domain, only agents that have sync definitions in it are returned; a null
            // list ends the method with null.
            IList<LdapAgentConfig> agents = domain != null ? await GetAgentsByDomain(domain) : await GetAgentsAsync();

            if (agents == null)
                return null;

            // Agents with a pending delete request are left out before the per-agent
            // sync-definition queries run.
            agents = agents.Where(a => a.Status != AgentStatus.DeleteRequest).ToList();

            foreach (var agent in agents)
            {
                var syncDefs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter { Agent = new LdapAgentConfig { AgentId = agent.AgentId } });

                agent.SyncCount = syncDefs.Count;

                agent.DomainCount = syncDefs.Select(x => x.Domain.DomainId).Distinct().ToList().Count;
            }
            return agents;
        }


        private async Task<IList<LdapAgentConfig>> GetAgentsByDomain(LdapDomain domain)
        {
            var agentsList = new List<LdapAgentConfig>();

            var syncDefs = await _dalSyncDef.GetSyncDefList(new SyncDefFilter { Domain = domain });

            if (syncDefs == null || syncDefs.Count == 0)
                return agentsList;

            foreach (SyncDef def in syncDefs)
            {
                // List.Contains relies on LdapAgentConfig equality, so a duplicate is dropped only
                // when that equality treats it as the same agent.
                if (!agentsList.Contains(def.Agent))
                    agentsList.Add(def.Agent);
            }
            return agentsList;
        }

        public async Task<PaginatedList<LdapAgentConfig>> GetPaginatedAgentsExtendedAsync(PaginatedRequestParameters parameters, int domainId)
        {
            // The handler gets the request parameters and the domain id, and the base method
            // projects LdapAgentConfig, with SyncDef as the related type, into the paginated DTO
            // using the injected mapper.
            var agentFilterHandler = new AgentPaginatedRequestHandler(parameters, domainId);

            return await GetPaginatedProjectedObjectListAsync<LdapAgentConfig, LdapAgentConfig, SyncDef, AgentProjectionForPaginatedRequestDto>(parameters, _mapper, agentFilterHandler);
        }
    }
}
