/*
 * Wraps a list of license activity entries under Activity.
 */
namespace BravaTia.Shared.Models;

public class LicenseActivityResponse
{
    public List<LicenseActivityModel> Activity { get; set; }
}
