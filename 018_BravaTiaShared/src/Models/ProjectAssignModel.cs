/*
 * Lists optional user ids for assignment to a single project id.
 */
namespace BravaTia.Shared.Models;

public class ProjectAssignModel
{
    public int[]? UserIDs { get; set; }
    public int ProjectId { get; set; }
}
