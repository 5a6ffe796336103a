/*
 * Turns SampleRateOptions into a five-field cron expression and a matching interval in seconds,
 * and builds and splits dot-separated job ids from credential data. The constructor stores the
 * options and derives both values at once, so an invalid rate throws ArgumentException during
 * construction. The static getters build a throwaway instance to read one value.
 */
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension.Exceptions;
using Hangfire;
using System.Globalization;

namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.JobExtension;

public class JobDetails
{
    public JobDetails(SampleRateOptions sampleRate)
    {
        SampleRateOptions = sampleRate;
        SetSampleRate(sampleRate);
    }

    public SampleRateOptions SampleRateOptions { get; private set; }
    public int IntervalSeconds { get; private set; }
    public string CronExpression { get; private set; }

    public static string GenerateJobIdByCredential(string typeOfJob, int credentialId, string customerName)
    {
        // Formats the number in the current culture, unlike the two-argument overload, which uses
        // the invariant culture.
        return $"{typeOfJob}.{credentialId.ToString()}.{customerName}";
    }

    public static string GenerateJobIdByCredential(int credentialId, string tenantId)
    {
        return $"{credentialId.ToString(CultureInfo.InvariantCulture)}.{tenantId}";
    }

    public static (string CredentialId, string TenantId) GetJobIdByCredential(string jobId)
    {
        // Returns the first two dot-separated parts, so a tenant id containing a dot is cut short,
        // and an id without a dot throws IndexOutOfRangeException.
        var parts = jobId.Split('.');
        return (parts[0], parts[1]);
    }

    public static int GetIntervalSecond(SampleRateOptions sampleRateOptions)
        => new JobDetails(sampleRateOptions).IntervalSeconds;

    public static string GetCronExpression(SampleRateOptions sampleRateOptions)
        => new JobDetails(sampleRateOptions).CronExpression;

    private void SetSampleRate(SampleRateOptions sampleRateOptions)
    {
        switch (sampleRateOptions.SampleRate)
        {
            case SampleRate.Hourly:

                if (sampleRateOptions.HourlyIntervalMinutes <= 0)
                    throw new ArgumentException("Hourly interval minutes must be greater than 0.");

                if (sampleRateOptions.HourlyIntervalMinutes > 59)
                {
                    var hours = sampleRateOptions.HourlyIntervalMinutes / 60;
                    var minutes = sampleRateOptions.HourlyIntervalMinutes % 60;
                    // A day or more does not fit the hour field, so it steps over days instead.
                    CronExpression = hours >= 24 ? $"{minutes} 0 */{hours / 24} * *" : minutes == 0 ? $"0 */{hours} * * *" : $"{minutes} */{hours} * * *";
                }
                else
                {
                    CronExpression = $"*/{sampleRateOptions.HourlyIntervalMinutes} * * * *";
                }
                IntervalSeconds = sampleRateOptions.HourlyIntervalMinutes * 60;
                break;

            case SampleRate.Daily:

                var time = sampleRateOptions.DailyExecutionTime;
                // Cron.Daily puts the minute before the hour, so 06:30 gives "30 6 * * *".
                CronExpression = Cron.Daily(time.Hour, time.Minute);
                IntervalSeconds = 1 * 24 * 60 * 60;
                break;

            case SampleRate.FiveMinutes:
                CronExpression = "*/5 * * * *";
                IntervalSeconds = 5 * 60;
                break;

            default:
                throw new ArgumentException("Invalid SampleRate specified.");
        }
    }
}
