/*
 * Builds the sort key and the list of filter predicates used to page through agent projections,
 * optionally limited to one domain. The constructor stores the domain id first, then picks a sort
 * expression from the requested column and builds the filters. Disabled agents are always filtered
 * out, and a search term adds one combined predicate that ORs together every searchable column.
 * Sorts and filters are expression trees over the projection, so they can be composed into a query
 * rather than run as compiled delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Agents;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using System.Linq.Expressions;


namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class AgentPaginatedRequestHandler : BasePaginatedRequestHandler<AgentProjectionForPaginatedRequestDto>
    {
        private readonly int _domainId;
        public override Expression<Func<AgentProjectionForPaginatedRequestDto, object>> SortExpression { get; }
        public override List<Expression<Func<AgentProjectionForPaginatedRequestDto, bool>>> Filters { get; }

        public AgentPaginatedRequestHandler(PaginatedRequestParameters parameters, int domainId) :
            base(parameters)
        {
            // Must be assigned before CreateFilters runs, because the domain check there reads it;
            // in the other order it would still be 0 and the domain filter would be silently
            // skipped.
            _domainId = domainId;
            SortExpression = CreateSortExpression(parameters.SortBy);
            Filters = CreateFilters(parameters);
        }

        protected override Expression<Func<AgentProjectionForPaginatedRequestDto, object>> CreateSortExpression(string sortBy)
        {
            // Status sorts by a fixed rank (Approved 0, Disabled 1, New 2, WaitingForApproval 3,
            // anything else 4). The agentId key maps WaitingForApproval agents to 0, so an
            // ascending sort puts them ahead of agents with positive ids. The domainCount key
            // counts distinct domains among this agent's related entries, and syncCount counts the
            // entries themselves.
            var sortParameters = new Dictionary<string, Expression<Func<AgentProjectionForPaginatedRequestDto, object>>>
            {
                {    
                    "agentName", 
                    a => a.QueriedEntity.AgentName
                },
                {
                    "agentDescription", 
                    a => a.QueriedEntity.AgentDescription
                },
                {
                    "status", 
                    a => a.QueriedEntity.Status == AgentStatus.Approved
                        ? 0 
                        : a.QueriedEntity.Status == AgentStatus.Disabled 
                            ? 1
                            : a.QueriedEntity.Status == AgentStatus.New
                                ? 2
                                : a.QueriedEntity.Status == AgentStatus.WaitingForApproval
                                    ? 3
                                    : 4
                },
                {
                    "domainCount", 
                    a => a.RelatedQueriedEntities.Where(s => s.Agent.AgentId == a.QueriedEntity.AgentId).Select(s => s.Domain).Distinct().Count()
                },
                {
                    "syncCount", 
                    a => a.RelatedQueriedEntities.Count(s => s.Agent.AgentId == a.QueriedEntity.AgentId)
                },
                {
                    "agentId", 
                    a => a.QueriedEntity.Status == AgentStatus.WaitingForApproval
                        ? 0
                        : a.QueriedEntity.AgentId
                }
            };

            // A null sortBy and an unknown key both fall back to agentId. Lookup is
            // case-sensitive, so "AgentName" also falls back.
            return sortParameters.TryGetValue(sortBy ?? "agentId", out var value) 
                ? value 
                : sortParameters["agentId"];
        }

        protected override List<Expression<Func<AgentProjectionForPaginatedRequestDto, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var filters = new List<Expression<Func<AgentProjectionForPaginatedRequestDto, bool>>>
            {
                a => a.QueriedEntity.Status != AgentStatus.Disabled
            };

            // A domain id of 0 means no domain restriction; otherwise the agent needs at least one
            // related entry whose domain has that id.
            if (_domainId != 0)
            {
                filters.Add(a => a.RelatedQueriedEntities.Where(s => s.Agent.AgentId == a.QueriedEntity.AgentId).Select(s => s.Domain).Any(d => d.DomainId == _domainId));
            }

            // A null or empty term adds no search predicate at all.
            if (!string.IsNullOrEmpty(parameters.SearchTerm))
            {
                var searchFilter = CreateSearchFilter(parameters);
                if (searchFilter != null)
                {
                    filters.Add(searchFilter);
                }
            }

            return filters;
        }

        private Expression<Func<AgentProjectionForPaginatedRequestDto, bool>> CreateSearchFilter(PaginatedRequestParameters parameters)
        {
            var filters = new List<Expression<Func<AgentProjectionForPaginatedRequestDto, bool>>>();
            
            // Keeps the statuses whose lowercase key contains the term as given, e.g. "app" yields
            // WaitingForApproval and Approved, while "App" yields none. The sequence is lazy and
            // is enumerated only when the status predicate is evaluated.
            var agentStatusEnumNamesToCompareTo = new Dictionary<string, AgentStatus?>
            {
                {
                    "new", 
                    AgentStatus.New
                },
                {
                    "waitingforapproval", 
                    AgentStatus.WaitingForApproval
                },
                {
                    "approved", 
                    AgentStatus.Approved
                },
                {
                    "suspended", 
                    AgentStatus.Suspended
                },
                {
                    "disabled", 
                    AgentStatus.Disabled
                }
            }.Where(v => v.Key.Contains(parameters.SearchTerm)).Select(v => v.Value);

            if (!parameters.ColumnsExcludedFromSearch.Contains("agentName"))
            {
                // The stored name is lowercased but the term is not, so a term containing
                // uppercase letters matches no name; the same holds for the description below.
                filters.Add(a => a.QueriedEntity.AgentName.ToLower().Contains(parameters.SearchTerm));
            }
            
            if (!parameters.ColumnsExcludedFromSearch.Contains("agentDescription"))
            {
                filters.Add(a => a.QueriedEntity.AgentDescription.ToLower().Contains(parameters.SearchTerm));
            }
            
            // A numeric term switches the search from status to the count columns: "3" tests
            // domainCount == 3 or syncCount == 3, while "new" tests name, description and status.
            if (!parameters.ColumnsExcludedFromSearch.Contains("status") && !int.TryParse(parameters.SearchTerm, out int _))
            {
                filters.Add(a => agentStatusEnumNamesToCompareTo.Contains(a.QueriedEntity.Status));
            }
            
            if (!parameters.ColumnsExcludedFromSearch.Contains("domainCount") && int.TryParse(parameters.SearchTerm, out int domainCountSearchTerm))
            {
                filters.Add(a => a.RelatedQueriedEntities.Where(s => s.Agent.AgentId == a.QueriedEntity.AgentId).Select(s => s.Domain).Distinct().Count() == domainCountSearchTerm);
            }
            
            if (!parameters.ColumnsExcludedFromSearch.Contains("syncCount") && int.TryParse(parameters.SearchTerm, out int syncCountSearchTerm))
            {
                filters.Add(a => a.RelatedQueriedEntities.Count(s => s.Agent.AgentId == a.QueriedEntity.AgentId) == syncCountSearchTerm);
            }

            // Folds the predicates left into one OR, reusing the first lambda's parameter and
            // invoking each later lambda on it: for f1, f2, f3 the body is (f1 || f2(a)) || f3(a).
            // Returns null when every applicable column is excluded, and CreateFilters then adds
            // nothing.
            return !filters.IsNullOrEmpty() 
                ? filters.Aggregate((combined, currentExpression) =>
                {
                    return Expression.Lambda<Func<AgentProjectionForPaginatedRequestDto, bool>>(
                        Expression.OrElse(combined.Body,
                            Expression.Invoke(currentExpression, combined.Parameters)),
                        combined.Parameters);
                })
                : null;
        }
    }
}
