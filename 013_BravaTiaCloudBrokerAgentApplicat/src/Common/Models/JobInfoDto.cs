/*
 * Mutable carrier for a job's id, type, creation and next-run times, and its last sync status and
 * time.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public class JobInfoDto
{
    /// <summary>
    /// JobId and JobType start as empty strings, while LastSyncStatus and the nullable dates start
    /// as null.
    /// </summary>
    public string JobId { get; set; } = string.Empty;
    public string JobType { get; set; } = string.Empty;
    public DateTime? CreatedAt { get; set; }
    public DateTime? NextExecution { get; set; }
    public string LastSyncStatus { get; set; }
    public DateTime? LastSync { get; set; }
}
