using System.Text.Json.Serialization;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace BravaTia.CloudBrokerAgent.Domain.ValueObjects;

/// <summary>
/// Scheduling settings for a credential; only the field matching SampleRate is meant to be read,
/// the other keeps its default.
/// </summary>
public record SampleRateOptions
{
    public SampleRate SampleRate { get; set; } = SampleRate.Hourly;
    
    /// <summary>
    /// Relevant only to the daily execution type.
    /// The time of day at which the plugin should execute daily.
    /// </summary>
    public TimeOnly DailyExecutionTime { get; set; } = new TimeOnly(0, 0, 0, 0);

    /// <summary>
    /// Relevant only to the hourly execution type.
    /// Indicates the shift time in minutes for the next hourly execution.
    /// </summary>
    public int HourlyIntervalMinutes { get; set; } = 1 * 1440; // 1440 minutes in a day
}
