/*
 * Declares the asynchronous agent configuration operations. Each returns a response object rather
 * than a raw entity, so callers read results and outcomes from the returned type.
 */
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.AgentWorkers;

public interface IAgentConfigWorker
{
    Task<AgentConfigResponse> GetAgentAsync(int agentId);
    Task<AgentsResponse> GetAgentsAsync(int domainId = 0);
    Task<AgentsResponse> GetPaginatedAgentsAsync(PaginatedRequestParameters parameters, int domainId);
    Task<BaseResponse> RegisterNewAgentAsync(LdapAgentConfig agentConfig);
    Task<ErrorResponse> UpdateAgentAsyncFromAdmin(BaseLdapAgentConfig agentConfigUpdate);
    /// <summary>
    /// Takes two agent ids: deleteAgentId names the agent to remove, and newAgentId is a second
    /// agent passed in the same call.
    /// </summary>
    Task<ErrorResponse> DeleteAgentAsync(int deleteAgentId, int newAgentId);
    Task<DeleteAgentSyncsResponse> CheckAgentSyncs(int agentId);
}
