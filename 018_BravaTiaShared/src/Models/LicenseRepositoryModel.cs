/*
 * Describes one license entry with every field kept as a string, counts included, so Total, Used,
 * Borrowed and Available must be parsed before any arithmetic.
 */
namespace BravaTia.Shared.Models;

public class LicenseRepositoryModel
{
    public string Id { get; set; }
    public string Server { get; set; }
    public string Vendor { get; set; }
    public string Name { get; set; }
    public string Product { get; set; }
    public string Version { get; set; }
    public string AdditionalKey { get; set; }
    public string LicenseType { get; set; }
    public string Total { get; set; }
    public string Used { get; set; }
    public string Borrowed { get; set; }
    public string Available { get; set; }
}
