/*
 * Builds the sort key and the filter predicates, as expression trees, for a paginated list of
 * domain projections. The constructor stores the agent id first, then picks the sort expression
 * from SortBy and builds the filters, which read that id. The filters are an optional agent check
 * plus one search predicate that ORs together a test for each column not excluded from search.
 * Anything computed from related sync rows only uses rows whose domain id equals the queried
 * domain's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.DTOs.DbProjections.Domains;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class DomainPaginatedRequestHandler : BasePaginatedRequestHandler<DomainProjectionForPaginatedRequestDto>
    {
        /// <summary>
        /// Zero means no agent restriction is added to the filters.
        /// </summary>
        private readonly int _agentId;

        public override Expression<Func<DomainProjectionForPaginatedRequestDto, object>> SortExpression { get; }
        public override List<Expression<Func<DomainProjectionForPaginatedRequestDto, bool>>> Filters { get; }

        public DomainPaginatedRequestHandler(PaginatedRequestParameters parameters, int agentId) : base(parameters)
        {
            // Must be assigned before CreateFilters runs, because that method checks this field to
            // decide whether to add the agent filter.
            _agentId = agentId;
            SortExpression = CreateSortExpression(parameters.SortBy);
            Filters = CreateFilters(parameters);
        }


        protected override Expression<Func<DomainProjectionForPaginatedRequestDto, object>> CreateSortExpression(string sortBy)
        {
            var sortExpressions = new Dictionary<string, Expression<Func<DomainProjectionForPaginatedRequestDto, object>>>
            {
                { "domainName", d => d.QueriedEntity.DomainName },
                {
                    "type", d => d.QueriedEntity.Type == LdapServerType.ActiveDirectory ? 0 :
                        d.QueriedEntity.Type == LdapServerType.EDirectory ? 1 : 2
                },
                {
                    "ssl", d => d.QueriedEntity.LdapOverSsl == '1' ? 0 : 1
                },
                { "userName", e => e.QueriedEntity.UserName },
                { "agentCount", d => d.RelatedQueriedEntities.Where(s => s.Domain.DomainId == d.QueriedEntity.DomainId).Select(s => s.Agent).Distinct().Count() },
                { "syncCount", d => d.RelatedQueriedEntities.Count(s => s.Domain.DomainId == d.QueriedEntity.DomainId) },
                { "domainId", e => e.QueriedEntity.DomainId },
                { "recentSyncUtc", d => d.RelatedQueriedEntities.Where(s => s.Domain.DomainId == d.QueriedEntity.DomainId).Max(s => s.RecentSyncUtc) }
            };
            // A null or unknown key falls back to domainId; for example, "foo" sorts by DomainId.
            return sortExpressions.TryGetValue(sortBy ?? "domainId", out var sortExpression) ? sortExpression : sortExpressions["domainId"];
        }


        protected override List<Expression<Func<DomainProjectionForPaginatedRequestDto, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var filters = new List<Expression<Func<DomainProjectionForPaginatedRequestDto, bool>>>();

            if (_agentId != 0)
            {
                // Keeps a domain only if one of its matching related rows has an agent with this
                // id.
                filters.Add(d => d.RelatedQueriedEntities.Where(s => s.Domain.DomainId == d.QueriedEntity.DomainId).Select(s => s.Agent).Any(a => a.AgentId == _agentId));
            }

            if (!string.IsNullOrEmpty(parameters.SearchTerm))
            {
                var searchFilter = CreateSearchFilter(parameters);
                // The search filter is null when no column predicate applies, and then nothing is
                // added.
                if (searchFilter != null) filters.Add(searchFilter);
            }

            return filters;
        }

        private Expression<Func<DomainProjectionForPaginatedRequestDto, bool>> CreateSearchFilter(PaginatedRequestParameters parameters)
        {
            var filterExpressions = new List<Expression<Func<DomainProjectionForPaginatedRequestDto, bool>>>();

            var options = new Dictionary<string, LdapServerType?>()
            {
                { nameof(LdapServerType.ActiveDirectory).ToLower(), LdapServerType.ActiveDirectory },
                { nameof(LdapServerType.EDirectory).ToLower(), LdapServerType.EDirectory },
                { nameof(LdapServerType.ApacheDs).ToLower(), LdapServerType.ApacheDs }
            };

            // Matches the term as a substring of the lowercased type names; for example, "dir"
            // selects both ActiveDirectory and EDirectory. The term itself is not lowercased here.
            var typesToCompareTo = options.Where(v => v.Key.Contains(parameters.SearchTerm)).Select(v => v.Value);

            if (!parameters.ColumnsExcludedFromSearch.Contains("domainName"))
                filterExpressions.Add(d => d.QueriedEntity.DomainName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("ssl"))
            {
                // Tests the term as a substring of "yes" or "no": "y" matches SSL '1', and "o"
                // matches SSL '0'.
                filterExpressions.Add(d => (d.QueriedEntity.LdapOverSsl == '1' && "yes".Contains(parameters.SearchTerm)) ||
                                           (d.QueriedEntity.LdapOverSsl == '0' && "no".Contains(parameters.SearchTerm)));
            }

            if (!parameters.ColumnsExcludedFromSearch.Contains("userName"))
                filterExpressions.Add(d => d.QueriedEntity.UserName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("type"))
                filterExpressions.Add(d => typesToCompareTo.Contains(d.QueriedEntity.Type));

            // Count columns are searched only when the whole term parses as an int; "3" is still
            // tried against the text columns too.
            if (!parameters.ColumnsExcludedFromSearch.Contains("agentCount") && int.TryParse(parameters.SearchTerm, out var agentCountSearchTerm))
            {
                filterExpressions.Add(d => d.RelatedQueriedEntities.Where(s => s.Domain.DomainId == d.QueriedEntity.DomainId).Select(s => s.Agent).Distinct().Count() == agentCountSearchTerm);
            }

            if (!parameters.ColumnsExcludedFromSearch.Contains("syncCount") && int.TryParse(parameters.SearchTerm, out var syncCountSearchTerm))
            {
                filterExpressions.Add(d => d.RelatedQueriedEntities.Count(s => s.Domain.DomainId == d.QueriedEntity.DomainId) == syncCountSearchTerm);
            }

            if (filterExpressions.IsNullOrEmpty())
                return null;

            // Folds the list from the left, invoking each later predicate with the first lambda's
            // parameter and joining them with OrElse, so a domain matches if any one column test
            // matches.
            return filterExpressions.Aggregate((combined, currentExpression) => Expression.Lambda<Func<DomainProjectionForPaginatedRequestDto, bool>>(
                Expression.OrElse(combined.Body, Expression.Invoke(currentExpression, combined.Parameters)), combined.Parameters));
        }
    }
}
