/*
 * Holds one page of items with the page number, page size and totals that paging controls need.
 * HasPrevious and HasNext are computed from CurrentPage and TotalPages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.Models.Pagination
{
    public class PaginatedList<T>
    {
        public int CurrentPage { get; set; } = 1;
        public int TotalPages { get; set; } = 1;
        public int PageSize { get; set; } = 25;
        public int TotalCount { get; set; }

        public IEnumerable<T> Items { get; set; }

        public bool HasPrevious => CurrentPage > 1;

        public bool HasNext => CurrentPage < TotalPages;

        public PaginatedList()
        {
            Items = new List<T>();
        }
        
        public PaginatedList(ICollection<T> items, int count, int pageNumber, int pageSize)
        {
            // A collection no larger than pageSize is treated as already paged and kept as it is.
            // A larger one is sliced: for example, page 3 with size 25 skips 50 items and takes
            // 25.
            Items = items.Count <= pageSize
                ? items
                : items.Skip((pageNumber - 1) * pageSize).Take(pageSize);
            TotalCount = count;
            CurrentPage = pageNumber;
            PageSize = pageSize;
            // Rounds up so that a partial last page counts: 51 items at 25 per page gives 3 pages.
            // A count of 0 gives 0 pages, not the default of 1.
            TotalPages = (int) Math.Ceiling(count / (double) pageSize);
        }
    }
}
