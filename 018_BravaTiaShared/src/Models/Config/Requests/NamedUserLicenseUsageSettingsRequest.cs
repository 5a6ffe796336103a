/*
 * Carries one switch for showing named user license usage.
 */
namespace BravaTia.Shared.Models.Config.Requests;

public class NamedUserLicenseUsageSettingsRequest
{
    public bool ShowUsageInformation { get; set; }
}
