/*
 * Declares a generic dropdown lookup and a builder for agent filters. The builder returns a list
 * of LdapAgentConfig predicates, which fits the lookup's optional filters argument when T is
 * LdapAgentConfig.
 */
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IDropdownValuesWorker
    {
        Task<DropdownValuesResponse<T1>> GetDropdownValueListAsync<T, T1>(List<Expression<Func<T, bool>>> filters = null);
        List<Expression<Func<LdapAgentConfig, bool>>> CreateAgentDropdownFilter(AgentStatus? agentStatus);
    }
}
