/*
 * Returns the same two ArcGIS level settings as the admin request, with the location nullable.
 */
using BravaTia.Shared.Enums;

namespace BravaTia.Shared.Models.Config.Responses;

public class AdminArcGisLevelSettingsResponse
{
    public ArcGisLevelLocationType? DefaultArcGisLevelLocation { get; set; }

    public bool ProhibitUsersFromChangingArcGisLevel { get; set; }
}
