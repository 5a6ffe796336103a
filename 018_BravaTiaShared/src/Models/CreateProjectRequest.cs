/*
 * Request for creating a project, with a nullable ID, name and dates; CreatedDate defaults to the
 * UTC time the object is built.
 */
namespace BravaTia.Shared.Models;

public class CreateProjectRequest
{
    public int? ID { get; set; }
    public string? ProjectName { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public int AllocatedTime { get; set; }
    public int Priority { get; set; }
    public int PercentDone { get; set; }
    public DateTime? CreatedDate { get; set; } = DateTime.UtcNow;
}
