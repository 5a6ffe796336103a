/*
 * Builds a query string with an optional lm_type and an only_enabled flag that is always present
 * and lower-cased; LmType x with EnabledOnly false yields lm_type=x&only_enabled=false.
 */
using System.Net;

namespace BravaTia.Shared.Models.Server.Requests;

public class LicenseServersLookupRequest
{
    public string LmType { get; set; }

    public bool EnabledOnly { get; set; }

    public override string ToString()
    {
        var baseString = "";

        if (!string.IsNullOrEmpty(LmType))
        {
            baseString += $"lm_type={this.LmType}&";
        }

        baseString += $"only_enabled={WebUtility.UrlEncode(this.EnabledOnly.ToString().ToLowerInvariant())}";

        return baseString;
    }
}
