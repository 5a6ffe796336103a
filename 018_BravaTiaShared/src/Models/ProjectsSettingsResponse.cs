/*
 * Wraps one ProjectsSettings object under a property of the same name.
 */
namespace BravaTia.Shared.Models;

public class ProjectsSettingsResponse
{
    public ProjectsSettings ProjectsSettings { get; set; }
}
