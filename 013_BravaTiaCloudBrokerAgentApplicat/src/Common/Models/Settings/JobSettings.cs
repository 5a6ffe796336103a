/*
 * Wraps one job's required cron expression, which is checked only where data annotations are
 * validated.
 */
using System.ComponentModel.DataAnnotations;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;

public record JobSettings
{
    [Required]
    public string CronExpression { get; init; }
}
