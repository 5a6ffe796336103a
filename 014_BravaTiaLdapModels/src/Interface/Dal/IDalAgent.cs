/*
 * Declares data access for agent configurations. It covers a save and an add that returns an int,
 * reads by id, by id list or by predicate, a bulk delete by id list, and extended reads with an
 * optional domain or paging.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Pagination;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalAgent
{
    Task SaveAgentAsync(LdapAgentConfig agent);
    Task<int> AddAgentAsync(LdapAgentConfig agent);
    /// <summary>
    /// All three parameters are optional. The condition list holds expression trees rather than
    /// delegates, so a query provider can translate the filters.
    /// </summary>
    Task<IList<LdapAgentConfig>> GetAgentsAsync(int agentId = 0, bool waitingForApprove = false, List<Expression<Func<LdapAgentConfig, bool>>> condition = null);
    Task<LdapAgentConfig> GetAgentAsync(int agentId);
    Task<int> DeleteAgentAsync(List<int> deleteList);
    Task<IEnumerable<LdapAgentConfig>> GetAgentsByIdAsync(List<int> agentsList);
    bool Any(Expression<Func<LdapAgentConfig, bool>> expression);
    Task<IList<LdapAgentConfig>> GetAgentsExtendedAsync(LdapDomain domain = null);
    Task<PaginatedList<LdapAgentConfig>> GetPaginatedAgentsExtendedAsync(PaginatedRequestParameters parameters, int domainId);
}
