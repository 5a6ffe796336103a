/*
 * Builds the sort key and filter predicates for paging through LdapSyncEntity rows as expression
 * trees over the entity and its sync definition, parent, agent and domain. The constructor stores
 * the LdapEntitiesRequestFilter and picks the sort expression from the column name. It then
 * derives one predicate per set filter value, plus an optional OR-combined free-text search
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using BravaTia.Ldap.Models.Request;

namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class SyncEntityPaginatedRequestHandler : BasePaginatedRequestHandler<LdapSyncEntity>
    {
        private readonly LdapEntitiesRequestFilter _requestFilters;
        public override Expression<Func<LdapSyncEntity, object>> SortExpression { get; }
        public override List<Expression<Func<LdapSyncEntity, bool>>> Filters { get; }

        public SyncEntityPaginatedRequestHandler(PaginatedRequestParameters parameters, LdapEntitiesRequestFilter filter)
            : base(parameters)
        {
            // Stored before CreateFilters runs, because its predicates all read this field.
            _requestFilters = filter;
            SortExpression = CreateSortExpression(parameters.SortBy);
            Filters = CreateFilters(parameters);
        }

        protected override Expression<Func<LdapSyncEntity, object>> CreateSortExpression(string sortBy)
        {
            // entityType ranks Computer 0, DistributionGroup 1, domainDNS 2, OrganizationalUnit
            // and AdministrativeUnit both 3, SecurityGroup 4, User 5 and anything else 6, so the
            // two unit types sort together. parentName uses an empty string for rows without a
            // parent. shouldBeSync places rows whose value is 49 ahead of all others in ascending
            // order.
            var dictionary = new Dictionary<string, Expression<Func<LdapSyncEntity, object>>>
            {
                { "agentName", s => s.LdapSyncDef.Agent.AgentName },
                { "domainName", s => s.LdapSyncDef.Domain.DomainName },
                { "lastSyncName", s => s.LdapSyncDef.Name },
                { "name", s => s.Entity.Name },
                { "bravatiaObjectId", s => s.Entity.BravatiaObjectId },
                { "entityType", s => s.Entity.EntityType == LdapEntityType.Computer ? 0
                    : s.Entity.EntityType == LdapEntityType.DistributionGroup ? 1
                    : s.Entity.EntityType == LdapEntityType.domainDNS ? 2
                    : s.Entity.EntityType == LdapEntityType.OrganizationalUnit ? 3
                    : s.Entity.EntityType == LdapEntityType.AdministrativeUnit ? 3
                    : s.Entity.EntityType == LdapEntityType.SecurityGroup ? 4
                    : s.Entity.EntityType == LdapEntityType.User ? 5
                    : 6 },
                { "syncDate", s => s.LastSyncDate },
                { "parentName", s => s.ParentLdapSyncEntity != null ? s.ParentLdapSyncEntity.Entity.Name : "" },
                { "shouldBeSync", s => s.ShouldBeSync == 49 ? 0 : 1 },
                { "path", s => s.Path }
            };
            // Null or unknown column names, which are matched case-sensitively, fall back to
            // sorting by Path.
            return dictionary.TryGetValue(sortBy ?? "path", out var result) ? result : dictionary["path"];
        }

        protected override List<Expression<Func<LdapSyncEntity, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var result = new List<Expression<Func<LdapSyncEntity, bool>>>();

            if (_requestFilters.SyncId.HasValue)
                result.Add(e => e.LdapSyncDef.SyncDefId == _requestFilters.SyncId);

            if (_requestFilters.DomainId.HasValue)
                result.Add(e => e.LdapSyncDef.Domain.DomainId == _requestFilters.DomainId);

            if (_requestFilters.AgentId.HasValue)
                result.Add(e => e.LdapSyncDef.Agent.AgentId == _requestFilters.AgentId);

            // The bound is inclusive, so rows synced exactly at SyncDateFrom are kept.
            if (_requestFilters.SyncDateFrom.HasValue)
                result.Add(e => e.LastSyncDate >= _requestFilters.SyncDateFrom);

            // Both sides are cast to int?, so the entity's object type and the requested type are
            // compared by their numeric values.
            if (_requestFilters.Type.HasValue)
                result.Add(e => (int?)e.Entity.BravatiaObjectType == (int?)_requestFilters.Type);

            if (_requestFilters.ShowFilter.HasValue)
            {
                // All lets every row through. Synchronized keeps rows whose ShouldBeSync is '1',
                // and any other ShowFilter value keeps rows with '0'.
                result.Add(e =>
                    _requestFilters.ShowFilter == LdapEntitiesFilterType.All ||
                    e.ShouldBeSync == (_requestFilters.ShowFilter == LdapEntitiesFilterType.Synchronized ? '1' : '0'));
            }
                
            // Both sides are lowercased, which makes this a case-insensitive substring match.
            if (!string.IsNullOrEmpty(_requestFilters.EntityName))
                result.Add(e => e.Entity.Name.ToLower().Contains(_requestFilters.EntityName.ToLower()));

            // When a parent name is requested, rows without a parent are excluded. The null test
            // comes first, so the parent's name is read only when a parent exists.
            if (!string.IsNullOrEmpty(_requestFilters.ParentName))
                result.Add(e => e.ParentLdapSyncEntity != null && e.ParentLdapSyncEntity.Entity.Name.ToLower().Contains(_requestFilters.ParentName.ToLower()));


            // An empty search term adds nothing. Otherwise the OR-combined predicate is added,
            // unless every search column was excluded.
            if (!string.IsNullOrEmpty(parameters.SearchTerm))
            {
                var dynamicSearchExp = CreateSearchFilter(parameters);

                if (dynamicSearchExp != null)
                    result.Add(dynamicSearchExp);
            }

            return result;
        }

        private Expression<Func<LdapSyncEntity, bool>> CreateSearchFilter(PaginatedRequestParameters parameters)
        {
            var dynamicSearchExpre = new List<Expression<Func<LdapSyncEntity, bool>>>();
            // The exclusion keys here are syncName, entityName and groupName, which differ from
            // the sort keys lastSyncName, name and parentName for the same columns.
            if (!parameters.ColumnsExcludedFromSearch.Contains("agentName"))
                dynamicSearchExpre.Add(s => s.LdapSyncDef.Agent.AgentName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("domainName"))
                dynamicSearchExpre.Add(s => s.LdapSyncDef.Domain.DomainName.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("syncName"))
                dynamicSearchExpre.Add(s => s.LdapSyncDef.Name.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("entityName"))
                dynamicSearchExpre.Add(s => s.Entity.Name.ToLower().Contains(parameters.SearchTerm));

            if (!parameters.ColumnsExcludedFromSearch.Contains("groupName"))
                dynamicSearchExpre.Add(s => s.ParentLdapSyncEntity.Entity.Name.ToLower().Contains(parameters.SearchTerm));

            // Null tells CreateFilters that every search column was excluded.
            if (dynamicSearchExpre.IsNullOrEmpty())
                return null;

            // Folds the clauses into one lambda on the first clause's parameter, invoking each
            // later clause on it and ORing the results. For example, with only agent and domain
            // left this gives agent.Body || Invoke(domain, s).
            return dynamicSearchExpre.Aggregate((combined, currentExpression) =>
                Expression.Lambda<Func<LdapSyncEntity, bool>>(
                    Expression.OrElse(combined.Body, Expression.Invoke(currentExpression, combined.Parameters)),
                    combined.Parameters));
        }
    }
}
