/*
 * Records a license name and vendor together with a UTC availability time.
 */
namespace BravaTia.Shared.Models;

public class FreedLicense
{
    public string? LicenseName { get; set; }
    public string? Vendor { get; set; }
    public DateTime AvailableTimeUtc { get; set; }
}
