/*
 * Contract for launching Chrome at a URL and checking port use.
 */
namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IChromeService
{
    bool LaunchChrome(string url);
    bool IsPortInUse(int port);
}
