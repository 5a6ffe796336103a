/*
 * Pins the string forms that enums take on the wire to the hub and the UI, and checks how
 * sample-rate options become a cron expression plus an interval in seconds. The enum test covers
 * both serializers in use, System.Text.Json for most types and Newtonsoft for the command names.
 * The theory traces each sample rate through both JobDetails helpers at once. The last test checks
 * that a zero hourly interval is rejected rather than turned into a cron string.
 */
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension;
using Newtonsoft.Json.Converters;
using Xunit;
using STJ = System.Text.Json.JsonSerializer;

namespace Broker.Tests;

public class PluginFrameworkTests
{
    [Fact]
    public void Enum_names_sent_to_the_hub_and_the_ui_stay_as_the_code_writes_them()
    {
        // System.Text.Json with default options writes a plain enum as a number, so a quoted name
        // here shows that the enum type carries its own string conversion.
        Assert.Equal("\"Saas\"", STJ.Serialize(BrokerSource.Saas));
        Assert.Equal("\"SUCCESS\"", STJ.Serialize(BrokerCommandResultStatus.Success));
        Assert.Equal("\"ERROR\"", STJ.Serialize(BrokerCommandResultStatus.Error));
        Assert.Equal("HTML", BrokerOutPutFormat.HTML.GetDescriptionOrValue());
        // Only the converter passed in turns the member into a string; without it Newtonsoft would
        // write the number.
        Assert.Equal("\"set_all_data\"", Newtonsoft.Json.JsonConvert.SerializeObject(BrokerCommands.SetAllData, new StringEnumConverter()));
        // Aliases read back as the state they share.
        Assert.Equal(SyncStatus.Up, STJ.Deserialize<SyncStatus>("\"Ok\""));
        Assert.Equal(ExecutionStatus.New, STJ.Deserialize<ExecutionStatus>("\"Pending\""));
    }

    [Theory]
    [InlineData(SampleRate.Hourly, 15, "*/15 * * * *", 900)]
    [InlineData(SampleRate.Hourly, 90, "30 */1 * * *", 5400)]
    [InlineData(SampleRate.Hourly, 1440, "0 0 */1 * *", 86400)]
    [InlineData(SampleRate.Daily, 0, "30 2 * * *", 86400)]
    [InlineData(SampleRate.FiveMinutes, 0, "*/5 * * * *", 300)]
    public void JobDetails_turn_sample_rates_into_cron_and_interval(SampleRate rate, int minutes, string cron, int seconds)
    {
        // DailyExecutionTime is set for every row, but only the Daily row reads it: 02:30 becomes
        // minute 30, hour 2, i.e. "30 2 * * *" with 86400 seconds.
        var options = new SampleRateOptions { SampleRate = rate, HourlyIntervalMinutes = minutes, DailyExecutionTime = new TimeOnly(2, 30) };
        Assert.Equal((cron, seconds), (JobDetails.GetCronExpression(options), JobDetails.GetIntervalSecond(options)));
    }

    [Fact]
    public void JobDetails_refuse_a_zero_hourly_interval()
        => Assert.Throws<ArgumentException>(() => JobDetails.GetCronExpression(new SampleRateOptions { HourlyIntervalMinutes = 0 }));
}
