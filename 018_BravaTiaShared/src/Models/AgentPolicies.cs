/*
 * Holds three boolean agent policy switches, all false by default, and formats them as
 * semicolon-separated name = value pairs.
 */
namespace BravaTia.Shared.Models;

public class AgentPolicies
{
    public bool AgentHideServerStatusQuery { get; set; }
    public bool AgentDisableOpenFolderLinks { get; set; }
    public bool AgentHideSetArcGisLevel { get; set; }

    public override string ToString()
    {
        return
            $"AgentHideServerStatusQuery = {AgentHideServerStatusQuery}; AgentDisableOpenFolderLinks = {AgentDisableOpenFolderLinks}; AgentHideSetArcGisLevel = {AgentHideSetArcGisLevel}";
    }
}
