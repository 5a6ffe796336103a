/*
 * Builds the sort key and filter predicates for paging through LDAP entity projections, all as
 * expression trees. The constructor stores the request filters first, then derives SortExpression
 * from the sort key and Filters from the request filters and search term. CreateFilters builds
 * lambdas that read the stored filters, so that field must be set before it runs. Each request
 * filter becomes its own predicate. A non-empty search term adds one more predicate that ORs
 * several column matches together.
 */
using BravaTia.Ldap.Models.DTOs.DbProjections.Base;
using BravaTia.Ldap.Models.DTOs.DbProjections.Entities;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Pagination;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using BravaTia.Ldap.Models.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class EntityPaginatedRequestHandler : BasePaginatedRequestHandler<EntityProjectionForPaginatedRequestDto>
    {
        private readonly LdapEntitiesRequestFilter _requestFilters;

        public override Expression<Func<EntityProjectionForPaginatedRequestDto, object>> SortExpression { get; }
        public override List<Expression<Func<EntityProjectionForPaginatedRequestDto, bool>>> Filters { get; }

        public EntityPaginatedRequestHandler(PaginatedRequestParameters parameters, LdapEntitiesRequestFilter requestFilters) : base(parameters)
        {
            // Set before CreateFilters because every filter lambda captures this field and reads
            // its values when the expression is evaluated, not when it is built.
            _requestFilters = requestFilters;

            SortExpression = CreateSortExpression(parameters.SortBy);

            Filters = CreateFilters(parameters);
        }

        protected override Expression<Func<EntityProjectionForPaginatedRequestDto, object>> CreateSortExpression(string sortBy)
        {
            // For entityType, each listed enum value gets a fixed rank from 0 to 8 and any other
            // value gets 9, so sorting follows this order rather than the enum's own values. For
            // lastSyncName, the key is the sync definition name of the entity's most recent sync
            // entity.
            var sortExpressions = new Dictionary<string, Expression<Func<EntityProjectionForPaginatedRequestDto, object>>>()
            {
                { "name", (e) => e.QueriedEntity.Name },
                { "bravatiaObjectId", (e) => e.QueriedEntity.BravatiaObjectId },
                { "lastSyncDate", (e) => e.QueriedEntity.LastSyncDate },
                { "shouldBeSync", (e) => e.QueriedEntity.ShouldBeSync },
                { "id", (e) => e.QueriedEntity.Id },
                { "ldapUniqueId", (e) => e.QueriedEntity.LdapUniqueId },
                { "lastSyncName", (e) => e.QueriedEntity.SyncEntities.OrderByDescending(s => s.LastSyncDate).Select(s => s.LdapSyncDef.Name).First() },
                {
                  "entityType",
                  (e) => e.QueriedEntity.EntityType == LdapEntityType.AdministrativeUnit ? 0 :
                           e.QueriedEntity.EntityType == LdapEntityType.Computer ? 1 :
                           e.QueriedEntity.EntityType == LdapEntityType.DistributionGroup ? 2 :
                           e.QueriedEntity.EntityType == LdapEntityType.domainDNS ? 3 :
                           e.QueriedEntity.EntityType == LdapEntityType.OrganizationalUnit ? 4 :
                           e.QueriedEntity.EntityType == LdapEntityType.Project ? 5 :
                           e.QueriedEntity.EntityType == LdapEntityType.SecurityGroup ? 6 :
                           e.QueriedEntity.EntityType == LdapEntityType.User ? 7 :
                           e.QueriedEntity.EntityType == LdapEntityType.VirtualGroup ? 8 : 9
                }
            };

            // A null sortBy becomes "id", and any key not in the table also falls back to id. The
            // lookup is case-sensitive, so "Name" sorts by id.
            return sortExpressions.TryGetValue(sortBy ?? "id", out var sort)
                ? sort
                : sortExpressions["id"];
        }

        protected override List<Expression<Func<EntityProjectionForPaginatedRequestDto, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var filters = new List<Expression<Func<EntityProjectionForPaginatedRequestDto, bool>>>();

            if (_requestFilters.Type.HasValue)
            {
                // Nullable equality, so an entity whose type is null never matches a set Type.
                filters.Add(e => e.QueriedEntity.BravatiaObjectType == _requestFilters.Type);
            }

            if (_requestFilters.SyncDateFrom.HasValue)
            {
                filters.Add(e => e.QueriedEntity.LastSyncDate >= _requestFilters.SyncDateFrom);
            }

            if (_requestFilters.ShowFilter.HasValue)
            {
                // With All, every entity passes. With Synchronized, ShouldBeSync must equal '1'.
                // Any other set value requires '0'.
                filters.Add(e => _requestFilters.ShowFilter == LdapEntitiesFilterType.All
                             || e.QueriedEntity.ShouldBeSync == ( _requestFilters.ShowFilter == LdapEntitiesFilterType.Synchronized ? '1' : '0'));
            }

            if (!string.IsNullOrEmpty(_requestFilters.EntityName))
            {
                // Lowering both sides makes this a case-insensitive substring match on the name.
                filters.Add(e => e.QueriedEntity.Name.ToLower().Contains(_requestFilters.EntityName.ToLower()));
            }

            if (_requestFilters.DomainId.HasValue)
            {
                // Keeps an entity if any of its sync entities belongs to the domain, so entities
                // with no sync entities are dropped. The agent and sync filters below work the
                // same way.
                filters.Add(e => e.QueriedEntity.SyncEntities.Any(s => s.LdapSyncDef.Domain.DomainId == _requestFilters.DomainId));
            }

            if (_requestFilters.AgentId.HasValue)
            {
                filters.Add(e => e.QueriedEntity.SyncEntities.Any(s => s.LdapSyncDef.Agent.AgentId == _requestFilters.AgentId));
            }

            if (_requestFilters.SyncId.HasValue)
            {
                filters.Add(e => e.QueriedEntity.SyncEntities.Any(s => s.LdapSyncDef.SyncDefId == _requestFilters.SyncId));
            }

            if (!string.IsNullOrEmpty(parameters.SearchTerm))
            {
                var searchFilter = CreateSearchFilter(parameters);
                // CreateSearchFilter returns null when no column produced a predicate, and then no
                // search predicate is added.
                if (searchFilter != null) filters.Add(searchFilter);
            }

            return filters;
        }

        private Expression<Func<EntityProjectionForPaginatedRequestDto, bool>> CreateSearchFilter(PaginatedRequestParameters parameters)
        {
            var textFilters = new List<Expression<Func<EntityProjectionForPaginatedRequestDto, bool>>>();

            var entityTypeDict = new Dictionary<string, LdapEntityType>()
            {
                {"securitygroup", LdapEntityType.SecurityGroup},
                {"organizationalunit", LdapEntityType.OrganizationalUnit},
                {"administrativeunit", LdapEntityType.AdministrativeUnit},
                {"distributiongroup", LdapEntityType.DistributionGroup},
                {"user", LdapEntityType.User},
                {"computer", LdapEntityType.Computer},
                {"domaindns", LdapEntityType.domainDNS},
                {"virtualgroup", LdapEntityType.VirtualGroup}
            };

            // Selects entity types whose lowercase key contains the term as given; "group" matches
            // three types, while "User" matches none. The query is lazy and runs when the
            // predicate is evaluated.
            var typesToCompareTo = entityTypeDict.Where(v => v.Key.Contains(parameters.SearchTerm)).Select(v => v.Value);

            if (!parameters.ColumnsExcludedFromSearch.Contains("id"))
            {
                 // The id predicate is added only for an integer term: "42" yields Id == 42, and
                 // "abc" adds nothing.
                 bool isNumeric = int.TryParse(parameters.SearchTerm, out int n);

                if (isNumeric)
                {
                    textFilters.Add(e => e.QueriedEntity.Id == n);
                }
            }

            if (!parameters.ColumnsExcludedFromSearch.Contains("name"))
            {
                // Lowers the name but compares it with the search term unchanged.
                textFilters.Add(e => e.QueriedEntity.Name.ToLower().Contains(parameters.SearchTerm));
            }

            if (!parameters.ColumnsExcludedFromSearch.Contains("lastSyncName"))
            {
                textFilters.Add(e => e.QueriedEntity.SyncEntities.Any(s => s.LdapSyncDef.Name.ToLower().Contains(parameters.SearchTerm)));
            }

            if (!parameters.ColumnsExcludedFromSearch.Contains("entityType") )
            {
                // Entity types that have no key in the dictionary, such as Project, can never
                // match here.
                textFilters.Add(e => typesToCompareTo.Contains(e.QueriedEntity.EntityType));
            }


            // Reached with an empty list when every column is excluded, or when only id remains
            // and the term is not numeric.
            if (textFilters.IsNullOrEmpty()) return null;


            // Combines the predicates left to right with OrElse on the first lambda's parameter,
            // invoking each later predicate with it. Three predicates become f1(e) || f2(e) ||
            // f3(e), and a single predicate is returned unchanged.
            return textFilters.Aggregate((combined, currentExpression) =>
                Expression.Lambda<Func<EntityProjectionForPaginatedRequestDto, bool>>(
                    Expression.OrElse(combined.Body, Expression.Invoke(currentExpression, combined.Parameters)),
                    combined.Parameters));
        }
    }
}
