/*
 * A project id with its user ids; UserIds starts as an empty list.
 */
namespace BravaTia.Shared.Models;

public class ProjectAssigneesResponse
{
    public virtual int ProjectId { get; set; }
    public virtual List<int> UserIds { get; set; } = new List<int>();
}
