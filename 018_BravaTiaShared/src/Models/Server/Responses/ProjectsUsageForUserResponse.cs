/*
 * Lists project usage periods, each with a project name, a UTC start and an optional UTC end.
 */
namespace BravaTia.Shared.Models.Server.Responses;

public class ProjectsUsageForUserResponse
{
    public List<ProjectUsageForUser> Usage { get; set; }
}

public class ProjectUsageForUser
{
    public string ProjectName { get; set; }
    public DateTime StartDateUTC { get; set; }
    public DateTime? EndDateUTC { get; set; }
}
