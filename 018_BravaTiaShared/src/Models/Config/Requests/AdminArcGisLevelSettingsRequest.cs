/*
 * Admin ArcGIS level settings; the location is nullable, so it may be absent.
 */
using BravaTia.Shared.Enums;

namespace BravaTia.Shared.Models.Config.Requests;

public class AdminArcGisLevelSettingsRequest
{
    public ArcGisLevelLocationType? DefaultArcGisLevelLocation { get; set; }

    public bool ProhibitUsersFromChangingArcGisLevel { get; set; }
}
