/*
 * Holds an HTTP client's base address and timeout in seconds; GetSection("Billing") gives
 * "ServicesSettings:Billing".
 */
namespace BravaTia.CloudBrokerAgent.Helpers.Extensions.HttpClientExtension;

public record BaseServiceSettings
{
    protected const string BaseSection = "ServicesSettings";

    public Uri? BaseUrl { get; set; }
    public int Timeout { get; set; } = 100;

    protected static string GetSection(string sectionName) => $"{BaseSection}:{sectionName}";
}
