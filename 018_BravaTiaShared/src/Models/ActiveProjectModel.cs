/*
 * Carries an active project id, defaulting to -1, and its environment value, defaulting to empty.
 */
namespace BravaTia.Shared.Models;

public class ActiveProjectModel
{
    public int ActiveProjectId { get; set; } = -1;

    public string ActiveProjectEnvValue { get; set; } = string.Empty;
}
