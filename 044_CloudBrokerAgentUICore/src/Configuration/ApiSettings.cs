/*
 * Holds an API base URL, which is an empty string when unset.
 */
namespace CloudBrokerAgentUI.Core.Configuration;

public class ApiSettings
{
    public string BaseUrl { get; set; } = string.Empty;
}
