/*
 * One user's license usage; borrowed and token counts are integers, but idle time is kept as a
 * string.
 */
namespace BravaTia.Shared.Models;

public class LicenseUsageModel
{
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string Workstation { get; set; }
    public DateTime? StartTime { get; set; }
    public int Borrowed { get; set; }
    public int ConsumedTokens { get; set; }
    public string IdleTime { get; set; }
}
