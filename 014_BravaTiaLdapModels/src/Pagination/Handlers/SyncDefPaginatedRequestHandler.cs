/*
 * Builds the sort key and filter predicates for paging through SyncDef records as expression
 * trees. The constructor picks the sort expression from the requested column name. It then builds
 * one predicate per set value in the SyncDefFilter, plus an optional free-text predicate that ORs
 * every non-excluded column together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using BravaTia.Ldap.Models.SyncDefinition;

namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class SyncDefPaginatedRequestHandler : BasePaginatedRequestHandler<SyncDef>
    {
        private readonly SyncDefFilter _syncDefFilter;

        public override Expression<Func<SyncDef, object>> SortExpression { get; }

        public override List<Expression<Func<SyncDef, bool>>> Filters { get; }

        public SyncDefPaginatedRequestHandler(PaginatedRequestParameters parameters, SyncDefFilter syncDefFilter) : base(parameters)
        {
            // Must be assigned before CreateFilters runs, because every filter predicate reads
            // this field.
            _syncDefFilter = syncDefFilter;
            SortExpression = CreateSortExpression(parameters.SortBy);
            Filters = CreateFilters(parameters);
        }

        protected override Expression<Func<SyncDef, object>> CreateSortExpression(string sortBy)
        {
            // Keys use the dictionary's default case-sensitive comparison, so "Name" does not
            // match "name". The objectsTypeToSync entry ranks rows 0 when ActiveObjectsOnly is 1,
            // otherwise 1 for Users and 2 for any other type.
            var dictionary= new Dictionary<string, Expression<Func<SyncDef, object>>>
            {
                { "name", s => s.Name },
                { "enabled", s => s.Enabled },
                { "domainName", s => s.Domain.DomainName },
                { "agentName", s => s.Agent.AgentName },
                { "objectsTypeToSync", s => s.ActiveObjectsOnly == 1 ? 0 
                    : s.ObjectsTypeToSync == ActiveObjectType.Users ? 1 : 2  },
                { "setDefaultGroup", s => s.SetDefaultGroup },
                { "recentSyncUtc", s => s.RecentSyncUtc },
                { "syncDefId", s => s.SyncDefId },
                { "startNodePath", s => s.StartNodePath }
            };

            // A null or unknown column name falls back to sorting by SyncDefId, so a sort
            // expression is always returned.
            return dictionary.TryGetValue(sortBy ?? "syncDefId",out var value) ? value : dictionary["syncDefId"];
        }

        protected override List<Expression<Func<SyncDef, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var result = new List<Expression<Func<SyncDef, bool>>>();

            if (_syncDefFilter.SyncDefId.HasValue)
            {
                result.Add(s => s.SyncDefId == _syncDefFilter.SyncDefId);
            }

            if (_syncDefFilter.Enabled.HasValue)
            {
                // A true filter keeps rows whose Enabled is 49, and false keeps rows with 48;
                // other stored values match neither.
                result.Add(s => _syncDefFilter.Enabled.Value ? s.Enabled == 49 : s.Enabled == 48);
            }

            if (_syncDefFilter.Agent != null)
                result.Add(s => s.Agent == _syncDefFilter.Agent);

            if (_syncDefFilter.Domain != null)
                result.Add(s => s.Domain == _syncDefFilter.Domain);
                
            // An empty search term adds nothing. Otherwise the combined search predicate is added,
            // unless every column was excluded.
            if (!string.IsNullOrEmpty(parameters.SearchTerm))
            {
                var dynamicSearchExp = CreateSearchFilter(parameters);

                if (dynamicSearchExp != null)
                    result.Add(dynamicSearchExp);
            }

            return result;
        }

        private Expression<Func<SyncDef, bool>> CreateSearchFilter(PaginatedRequestParameters parameters)
        {
            var dynamicSearchExpre = new List<Expression<Func<SyncDef, bool>>>();
            // Each column listed in ColumnsExcludedFromSearch drops its clause, and column text is
            // lowercased before the Contains test.
            if (!parameters.ColumnsExcludedFromSearch.Contains("name"))
                dynamicSearchExpre.Add(s => s.Name.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("domainName"))
                dynamicSearchExpre.Add(s => s.Domain.DomainName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("agentName"))
                dynamicSearchExpre.Add(s => s.Agent.AgentName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("startNodePath"))
                dynamicSearchExpre.Add(s => s.StartNodePath.ToLower().Contains(parameters.SearchTerm));

            // The term is matched against the words themselves. Enabled 49 matches when the term
            // is a substring of "yes", such as "y" or "es"; 48 matches for substrings of "no".
            if (!parameters.ColumnsExcludedFromSearch.Contains("enabled"))
                dynamicSearchExpre.Add(s => s.Enabled == 49 && "yes".Contains(parameters.SearchTerm)
                                            || s.Enabled == 48 && "no".Contains(parameters.SearchTerm));

            if (dynamicSearchExpre.IsNullOrEmpty())
                return null;

            // Keeps the first clause's parameter and body and ORs in each later clause by invoking
            // it on that parameter. For clauses A, B and C this gives A.Body || Invoke(B, s) ||
            // Invoke(C, s). A single clause comes back unchanged.
            return dynamicSearchExpre.Aggregate((combined, currentExpression) =>
                Expression.Lambda<Func<SyncDef, bool>>(
                    Expression.OrElse(combined.Body, Expression.Invoke(currentExpression, combined.Parameters)),
                    combined.Parameters));
        }
    }

}
