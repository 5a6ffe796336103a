/*
 * Tells the caller, fixed at construction, whether a change needs a restart.
 */
namespace BravaTia.Shared.Models.Config.Responses;

public class SettingsChangedResponse(bool requiresRestart)
{
    public bool RequiresRestart { get; } = requiresRestart;
}
