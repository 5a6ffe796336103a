/*
 * Adds a sort column, a search term and a list of columns excluded from search to the page rules,
 * with ascending order as the default.
 */
using System.Collections.Generic;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Models.Pagination
{
  public class PaginatedRequestParameters : PaginationParameters
  {
    private string _searchTerm = "";

    public string SortBy { get; set; }

    /// <summary>
    /// The term is stored lowercased, and assigning null throws because ToLower is called on the
    /// value.
    /// </summary>
    public string SearchTerm { get => _searchTerm; set => _searchTerm = value.ToLower(); }

    public List<string> ColumnsExcludedFromSearch { get; set; } = new List<string>();

    public OrderDir OrderDir { get; set; } = OrderDir.Asc;
  }
}
