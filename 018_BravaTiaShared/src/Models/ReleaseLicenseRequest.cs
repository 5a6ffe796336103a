/*
 * Names a feature and a product, plus the user whose license is targeted and the requesting user.
 */
namespace BravaTia.Shared.Models;

public class ReleaseLicenseRequest
{
    public string FeatureName { get; set; }
    public string ProductName { get; set; }
    public string UsernameToReleaseLicense { get; set; }
    public string RequestorUsername { get; set; }
}
