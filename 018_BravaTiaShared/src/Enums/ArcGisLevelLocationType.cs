/*
 * Places an ArcGIS level setting can live, each with Description text for display.
 */
using System.ComponentModel;

namespace BravaTia.Shared.Enums;

public enum ArcGisLevelLocationType
{
    [Description("Registry")]
    Registry,
    [Description("System Env")]
    SystemEnvironmentVariable,
    [Description("User Env")]
    UserEnvironmentVariable
}
