/*
 * A paginated request for the usage of one feature, whose query string puts FeatureId first and
 * otherwise keeps the base class order without a component flag.
 */
using System.Net;
using BravaTia.Shared.Models.Pagination;

namespace BravaTia.Shared.Models.Server.Requests;

public class LicenseUsageRequest : PaginatedRequest
{
    public int FeatureId { get; set; }

    public override string ToString()
    {
        var baseString = "";

        if (ColumnsExcludedFromSearch.Count > 0)
        {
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

        // FeatureId leads even when it is zero; with the defaults and FeatureId 12 the result is
        // FeatureId=12&SortBy=1&PageSize=25&PageNumber=1.
        return $"FeatureId={WebUtility.UrlEncode(this.FeatureId.ToString())}&{baseString}PageSize={WebUtility.UrlEncode(this.PageSize.ToString())}&PageNumber={WebUtility.UrlEncode(this.PageNumber.ToString())}";
    }
}
