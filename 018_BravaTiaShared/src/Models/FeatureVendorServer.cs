/*
 * Groups an optional feature, vendor and server name.
 */
namespace BravaTia.Shared.Models;

public class FeatureVendorServer
{
    public string? Feature { get; set; }
    public string? Vendor { get; set; }
    public string? Server { get; set; }
}
