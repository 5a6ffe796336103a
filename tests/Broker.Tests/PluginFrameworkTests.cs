using System.Dynamic;
using BravaTia.BrokerClient.Models.Enums;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.Plugins;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.CursorAi;
using Newtonsoft.Json.Converters;
using Xunit;
using STJ = System.Text.Json.JsonSerializer;

namespace Broker.Tests;

public class PluginFrameworkTests
{
    [Theory]
    [InlineData(PluginType.AutodeskCloud, "Autodesk Cloud", "https://manage.autodesk.com", true, true, true, false, true)]
    [InlineData(PluginType.JobSchedulerPlugin, "Job Scheduler", "JobSchedulerPlugin", false, false, false, false, false)]
    [InlineData(PluginType.CursorAi, "Cursor AI", "https://cursor.com/dashboard", false, false, false, true, false)]
    public void PluginType_members_report_what_their_attributes_say(PluginType type, string name, string url, bool lac, bool sso, bool tenants, bool tokens, bool usage)
    {
        // A member without a URL falls back to its own name.
        Assert.Equal((name, url), (type.GetPluginName(), type.GetPluginURL()));
        Assert.Equal(lac, type.IsLACAvailable());
        Assert.Equal(sso, type.IsSSOAvailable());
        Assert.Equal(tenants, type.IsListedTenantsType());
        Assert.Equal(tenants, type.IsSpecificConfigurationAvailable());
        Assert.Equal(tokens, type.IsTokenUsageCapable());
        Assert.Equal(usage, type.IsUsageReportAvailable());
    }

    [Fact]
    public void Stored_credential_becomes_its_plugins_credential_class()
    {
        IDictionary<string, object> bag = new ExpandoObject();
        bag["Url"] = "http://127.0.0.1:5200/vendor/cursor";
        bag["UserName"] = "admin";
        bag["PluginType"] = PluginType.CursorAi;
        var type = PluginType.CursorAi.GetCustomAttribute<PluginOptionAttribute>().CredentialType;

        var credential = ((ExpandoObject)bag).ConvertToObjectType<ICredential>(type);

        var cursor = Assert.IsType<CursorAiCredential>(credential);
        Assert.Equal(("admin", PluginType.CursorAi), (cursor.UserName, cursor.PluginType));
        Assert.IsAssignableFrom<IAIUsagePlugin>(credential.Plugin);
    }

    [Fact]
    public void Enum_names_sent_to_the_hub_and_the_ui_stay_as_the_code_writes_them()
    {
        Assert.Equal("\"Saas\"", STJ.Serialize(BrokerSource.Saas));
        Assert.Equal("\"SUCCESS\"", STJ.Serialize(BrokerCommandResultStatus.Success));
        Assert.Equal("\"ERROR\"", STJ.Serialize(BrokerCommandResultStatus.Error));
        Assert.Equal("HTML", BrokerOutPutFormat.HTML.GetDescriptionOrValue());
        Assert.Equal("\"set_all_data\"", Newtonsoft.Json.JsonConvert.SerializeObject(BrokerCommands.SetAllData, new StringEnumConverter()));
        // Aliases read back as the state they share.
        Assert.Equal(SyncStatus.Up, STJ.Deserialize<SyncStatus>("\"Ok\""));
        Assert.Equal(ExecutionStatus.New, STJ.Deserialize<ExecutionStatus>("\"Pending\""));
        Assert.Equal(BrokerhubreceiverConnectionStatus.Failed, BrokerhubreceiverConnectionStatus.NOT_FOUND);
    }

    [Theory]
    [InlineData(SampleRate.Hourly, 15, "*/15 * * * *", 900)]
    [InlineData(SampleRate.Hourly, 90, "30 */1 * * *", 5400)]
    [InlineData(SampleRate.Hourly, 1440, "0 0 */1 * *", 86400)]
    [InlineData(SampleRate.Daily, 0, "30 2 * * *", 86400)]
    [InlineData(SampleRate.FiveMinutes, 0, "*/5 * * * *", 300)]
    public void JobDetails_turn_sample_rates_into_cron_and_interval(SampleRate rate, int minutes, string cron, int seconds)
    {
        var options = new SampleRateOptions { SampleRate = rate, HourlyIntervalMinutes = minutes, DailyExecutionTime = new TimeOnly(2, 30) };
        Assert.Equal((cron, seconds), (JobDetails.GetCronExpression(options), JobDetails.GetIntervalSecond(options)));
    }

    [Fact]
    public void JobDetails_refuse_a_zero_hourly_interval()
        => Assert.Throws<ArgumentException>(() => JobDetails.GetCronExpression(new SampleRateOptions { HourlyIntervalMinutes = 0 }));
}
