/*
 * Fetches dropdown value lists from the data layer, optionally narrowed by expression filters, and
 * builds the filter list used for agent dropdowns. Unlike the config worker, this worker does not
 * rethrow a failed fetch: the exception goes to the inherited error-response helper and the
 * response object is still returned, so callers check the response instead of catching.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class DropdownValuesWorker : BaseWorker, IDropdownValuesWorker
    {
        private readonly IDalDropdownValues _dalDropdownValues;
        private readonly IMapper _mapper;
        private readonly ILogger<DropdownValuesWorker> _logger;

        public DropdownValuesWorker(IDalDropdownValues dalDropdownValues, ILogger<DropdownValuesWorker> logger, ILdapServiceAppConfig appConfig)
            : base(logger, appConfig)
        {
            _dalDropdownValues = dalDropdownValues;
            _logger = logger;
        }

        /// <summary>
        /// T is the entity type the filters test and T1 is the item type placed in the response. A
        /// null filters argument is passed through to the data layer unchanged.
        /// </summary>
        public async Task<DropdownValuesResponse<T1>> GetDropdownValueListAsync<T, T1>(List<Expression<Func<T, bool>>> filters = null)
        {
            var response = new DropdownValuesResponse<T1>();
            try
            {
                response.DropdownValues = await _dalDropdownValues.GetAllDropdownValuesAsync<T, T1>(filters);
            }
            catch (Exception ex)
            {
                CreateErrorResponse(response, ex, "GetDropdownValueList error.", "Unable to get the dropdown values.");
            }

            return response;
        }

        public List<Expression<Func<LdapAgentConfig, bool>>> CreateAgentDropdownFilter(AgentStatus? agentStatus)
        {
            // Deleted agents are excluded in every case, so a null status yields one filter that
            // selects all non-deleted agents.
            var filters = new List<Expression<Func<LdapAgentConfig, bool>>> { a => a.Status != AgentStatus.recordDeleted };

            if (agentStatus.HasValue) 
            {
                // The lambda captures the nullable parameter. With a status given, the list holds
                // two filters, not deleted and equal to that status.
                filters.Add(a => a.Status == agentStatus);
            }

            return filters;
        }
    }
}
