/*
 * Hangfire settings record whose constructor supplies defaults: the jobs database file name, one
 * retry attempt and a 300-second delay. Because the properties use init, binding or an object
 * initializer can replace these defaults.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;

public record HangfireSettings
{
    public const string Section = "HangfireSettings";

    public string DatabaseName { get; init; }

    public int RetryAttempts { get; init; }

    public int DelaysInSeconds { get; init; }

    public HangfireSettings()
    {
        this.DatabaseName = "CloudBrokerAgent_Jobs.litedb";
        this.RetryAttempts = 1;
        this.DelaysInSeconds = 300;
    }
}
