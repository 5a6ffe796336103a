/*
 * Read-only reply holding the show usage switch, fixed at construction.
 */
namespace BravaTia.Shared.Models.Config.Responses;

public class NamedUserLicenseUsageSettingsResponse(bool showUsageInformation)
{
    public bool ShowUsageInformation { get; } = showUsageInformation;
}
