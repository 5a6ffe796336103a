/*
 * Abstract base for building a sort expression and filter predicates over T from paging
 * parameters. Its constructor ignores the parameters, so each subclass must fill SortExpression
 * and Filters itself.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace BravaTia.Ldap.Models.Pagination.Handlers.Base
{
    public abstract class BasePaginatedRequestHandler<T>
    {
        public abstract Expression<Func<T, object>> SortExpression { get; }
        public abstract List<Expression<Func<T, bool>>> Filters { get; }

        protected BasePaginatedRequestHandler(PaginatedRequestParameters parameters) { }
        protected abstract Expression<Func<T, object>> CreateSortExpression(string sortBy);
        protected abstract List<Expression<Func<T, bool>>> CreateFilters(PaginatedRequestParameters parameters);
    }
}
