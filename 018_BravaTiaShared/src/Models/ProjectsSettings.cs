/*
 * Five boolean switches for project selection, creation, assignment visibility and active-project
 * setting; all are false by default.
 */
namespace BravaTia.Shared.Models;

public class ProjectsSettings
{
    public bool UseProjectSelectToolAtAgent { get; set; }
    public bool UseBravaTiaImplementation { get; set; }
    public bool ShowUnassignedProjects { get; set; }
    public bool AllowSetActiveProject { get; set; }
    public bool AllowCreateProject { get; set; }

    /// <summary>
    /// Formats every switch as a name=value pair, with the pairs separated by semicolons.
    /// </summary>
    public override string ToString()
    {
        return
            $"UseProjectSelectToolAtAgent = {UseProjectSelectToolAtAgent}; UseBravaTiaImplementation={UseBravaTiaImplementation}; ShowUnassignedProjects={ShowUnassignedProjects}; AllowSetActiveProject={AllowSetActiveProject}; AllowCreateProject={AllowCreateProject}";
    }
}
