/*
 * Holds the paging, sorting and search settings for a list request and renders them as a URL query
 * string; subclasses rebuild this string with their own filters added.
 */
using System.Net;

namespace BravaTia.Shared.Models.Pagination;

public class PaginatedRequest
{
    private string _searchTerm = "";

    public string SortBy { get; set; } = "1";

    public int? OrderDir { get; set; }

    public string SearchTerm 
    {
        get => _searchTerm;
        set
        {
            // Every assigned term is lower-cased before it is stored, so Foo is kept and sent as
            // foo.
            _searchTerm = value.ToLower();
        }
    }

    public List<string> ColumnsExcludedFromSearch { get; set; } = [];

    public int PageSize { get; set; } = 25;

    public int PageNumber { get; set; } = 1;

    public override string ToString()
    {
        var baseString = "";

        if (ColumnsExcludedFromSearch.Count > 0)
        {
            // For the columns name and id this appends
            // ColumnsExcludedFromSearch=name&ColumnsExcludedFromSearch=id&, with one repeated key
            // for each entry.
            baseString += string.Join("&", ColumnsExcludedFromSearch.Aggregate("", (acc, current) => acc + $"ColumnsExcludedFromSearch={WebUtility.UrlEncode(current)}&"));
        }

        if (OrderDir != null)
        {
            baseString += $"OrderDir={WebUtility.UrlEncode(OrderDir.ToString())}&";
        }

        if (!string.IsNullOrEmpty(this.SearchTerm)) 
        { 
            baseString += $"SearchTerm={WebUtility.UrlEncode(this.SearchTerm)}&";
        }

        if (!string.IsNullOrEmpty(this.SortBy))
        {
            baseString += $"SortBy={WebUtility.UrlEncode(this.SortBy)}&";
        }

        // PageSize and PageNumber always close the string with no trailing ampersand, so the
        // defaults give SortBy=1&PageSize=25&PageNumber=1.
        return $"{baseString}PageSize={WebUtility.UrlEncode(this.PageSize.ToString())}&PageNumber={WebUtility.UrlEncode(this.PageNumber.ToString())}";
    }
}
