/*
 * Pairs a project name with its accumulated usage time.
 */
namespace BravaTia.Shared.Models;

public class ProjectUsage
{
    public string? ProjectName { get; set; }
    public TimeSpan Usage { get; set; }

    public string? UsageHoursAsString
    {
        // Whole hours may exceed 24; for example, 26h 5m 9s gives 26:05:09.
        get { return $"{Math.Truncate(Usage.TotalHours)}:{Usage:mm\\:ss}"; }
    }
}
