/*
 * Lists projects in Data together with the active project's id.
 */
namespace BravaTia.Shared.Models;

public class ProjectsResponse
{
    public int ActiveProjectId { get; set; }
    public List<Project> Data { get; set; }
}
