/*
 * Turns paging parameters and a history request filter into one sort key and a filter list for
 * sync job history records. The constructor builds both once, and callers then read them through
 * SortExpression and Filters.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Pagination.Handlers.Base;
using BravaTia.Ldap.Models.Request;

namespace BravaTia.Ldap.Models.Pagination.Handlers
{
    public sealed class SyncJobHistoryPaginatedRequestHandler : BasePaginatedRequestHandler<SyncJobHistoryRecord>
    {
        private readonly SyncHistoryRequestFilter _requestFilters;
        public override Expression<Func<SyncJobHistoryRecord, object>> SortExpression { get; }

        public override List<Expression<Func<SyncJobHistoryRecord, bool>>> Filters { get; }
        
        public SyncJobHistoryPaginatedRequestHandler(PaginatedRequestParameters parameters, SyncHistoryRequestFilter filter) : base(parameters)
        {
            // This assignment must come before CreateFilters, which reads the field. A null filter
            // makes that call throw.
            _requestFilters = filter;
            SortExpression = CreateSortExpression(parameters.SortBy);
            Filters = CreateFilters(parameters);
        }

        protected override Expression<Func<SyncJobHistoryRecord, object>> CreateSortExpression(string sortBy)
        {
            // Sort names are matched ignoring case, so EndDate and enddate both pick EndDate.
            var sortDic = new Dictionary<string, Expression<Func<SyncJobHistoryRecord, object>>>(StringComparer.OrdinalIgnoreCase)
            {
                {"executionnumber", s => s.JobId },
                {"syncname", s => s.SyncName },
                {"startdate", s => s.StartDate },
                {"enddate", s => s.EndDate },
                {"finalstatus", s => s.Status },
            };
            
            // Null or unknown names fall back to the job id, so sortBy null or foo both sort by
            // JobId. With no SyncDefId, CreateFilters below returns an empty list and nothing is
            // filtered.
            return sortDic.TryGetValue(sortBy ?? "executionnumber", out var sortExpression) ? sortExpression : sortDic["executionnumber"];
        }

        protected override List<Expression<Func<SyncJobHistoryRecord, bool>>> CreateFilters(PaginatedRequestParameters parameters)
        {
            var filterList = new List<Expression<Func<SyncJobHistoryRecord, bool>>>();
            
            if (_requestFilters.SyncDefId.HasValue)
            {
                // The expression captures the handler, so SyncDefId is read from the stored
                // request filter when the expression is evaluated, not copied here.
                filterList.Add(e => e.SyncDefId == _requestFilters.SyncDefId);
            }
            return filterList;
        }
    }
}
