/*
 * One license activity entry: a start time, an optional end time, and duration, idle and usage
 * spans, typed by LicenseTypes.
 */
using BravaTia.Shared.Public.Enums;

namespace BravaTia.Shared.Models;

public class LicenseActivityModel
{
    public DateTime StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public string Application { get; set; }
    public LicenseTypes LicenseType { get; set; }
    public string Name { get; set; }
    public TimeSpan DurationTime { get; set; }
    public TimeSpan IdleTime { get; set; }
    public TimeSpan UsageTime { get; set; }
}
