/*
 * Extends the paginated request with list filters for excluded features, features, servers,
 * vendors, products and users, plus a flag for components. Its ToString builds the whole query
 * string itself and does not call the base version. Each list becomes one repeated key per entry,
 * empty lists add nothing, and IncludeComponents is written on every call.
 */
using System.Net;
using BravaTia.Shared.Models.Pagination;

namespace BravaTia.Shared.Models.Server.Requests;

public class LicenseRepositoryRequest : PaginatedRequest
{
    public List<int> ExcludeFeatureIds { get; set; } = new List<int>();

    public List<int> FeatureIds { get; set; } = new List<int>();

    public List<int> ServerIds { get; set; } = [];

    public List<string> Vendors { get; set; } = new List<string>();

    public List<int> ProductIds { get; set; } = new List<int>();

    public List<int> UserIds { get; set; } = new List<int>();

    /// <summary>
    /// Controls whether license components are returned. Default: true (backward compatible).
    /// Set to false when component data is not needed by the consumer.
    /// </summary>
    public bool IncludeComponents { get; set; } = true;

    /// <summary>
    /// The order is fixed: excluded columns, then each list filter, OrderDir, SearchTerm, SortBy,
    /// IncludeComponents, and finally PageSize and PageNumber.
    /// </summary>
    public override string ToString()
    {
        var baseString = "";

        if (ColumnsExcludedFromSearch.Count > 0)
        {
            baseString += string.Join("&", ColumnsExcludedFromSearch.Aggregate("", (acc, current) => acc + $"ColumnsExcludedFromSearch={WebUtility.UrlEncode(current)}&"));
        }

        if (ExcludeFeatureIds.Count > 0)
        {
            // For ExcludeFeatureIds [3, 7] this appends ExcludeFeatureIds=3&ExcludeFeatureIds=7&.
            baseString += string.Join("&", ExcludeFeatureIds.Aggregate("", (acc, current) => acc + $"ExcludeFeatureIds={WebUtility.UrlEncode(current.ToString())}&"));
        }

        if (FeatureIds.Count > 0)
        {
            baseString += string.Join("&", FeatureIds.Aggregate("", (acc, current) => acc + $"FeatureIds={WebUtility.UrlEncode(current.ToString())}&"));
        }

        if (ServerIds.Count > 0)
        {
            baseString += string.Join("&", ServerIds.Aggregate("", (acc, current) => acc + $"ServerIds={WebUtility.UrlEncode(current.ToString())}&"));
        }

        if (Vendors.Count > 0)
        {
            baseString += string.Join("&", Vendors.Aggregate("", (acc, current) => acc + $"Vendors={WebUtility.UrlEncode(current.ToString())}&"));
        }

        if (ProductIds.Count > 0)
        {
            baseString += string.Join("&", ProductIds.Aggregate("", (acc, current) => acc + $"ProductIds={WebUtility.UrlEncode(current.ToString())}&"));
        }

        if (UserIds.Count > 0)
        {
            baseString += string.Join("&", UserIds.Aggregate("", (acc, current) => acc + $"UserIds={WebUtility.UrlEncode(current.ToString())}&"));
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

        // bool.ToString gives True or False, so lower-casing yields true or false; the value is
        // sent even when it is the default true.
        baseString += $"IncludeComponents={this.IncludeComponents.ToString().ToLower()}" + "&";

        // With the defaults plus ServerIds [5] the result is
        // ServerIds=5&SortBy=1&IncludeComponents=true&PageSize=25&PageNumber=1.
        return $"{baseString}PageSize={WebUtility.UrlEncode(this.PageSize.ToString())}&PageNumber={WebUtility.UrlEncode(this.PageNumber.ToString())}";
    }
}
