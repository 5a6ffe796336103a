/*
 * A request for pooled features, filtered by vendor, by active state and by server ids.
 */
using BravaTia.Shared.Models.Pagination;
using System.Net;

namespace BravaTia.Shared.Models.Server.Requests
{
    public class PooledFeatureLookupRequest : PaginatedRequest
    {
        public string Vendor { get; set; }

        public bool ActiveOnly { get; set; }

        public List<int> ServerIds { get; set; } = [];

        public override string ToString()
        {
            // ActiveOnly is written through bool.ToString, so it appears capitalised as True or
            // False, unlike the lower-case flags elsewhere.
            var baseString = $"ActiveOnly={this.ActiveOnly}&";
            if (!string.IsNullOrEmpty(this.Vendor))
            {
                baseString += $"Vendor={this.Vendor}&";
            }

            if (ServerIds.Count > 0)
            {
                baseString += string.Join("&", ServerIds.Aggregate("", (acc, current) => acc + $"ServerIds={WebUtility.UrlEncode(current.ToString())}&"));
            }
            // The page number goes under the key Page, and the sort, order and search settings are
            // not sent; the defaults give ActiveOnly=False&PageSize=25&Page=1.
            return $"{baseString}PageSize={WebUtility.UrlEncode(this.PageSize.ToString())}&Page={WebUtility.UrlEncode(this.PageNumber.ToString())}";
        }
    }
}
