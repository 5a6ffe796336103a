/*
 * Reports the running program's version from the executable's file version info, or "Unknown" when
 * no path or version is found.
 */
using System.Diagnostics;
using System.Reflection;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public class GetCloudBrokerAgentVersionRequest : IRequest<string>;

public class GetCloudBrokerAgentVersionHandler : IRequestHandler<GetCloudBrokerAgentVersionRequest, string>
{
    public Task<string> Handle(GetCloudBrokerAgentVersionRequest request, CancellationToken cancellationToken)
    {
        // Tries the process path, then the entry assembly, then the executing assembly. An empty
        // location still ends as "Unknown" at the next check.
        var executablePath = Environment.ProcessPath ?? Assembly.GetEntryAssembly()?.Location ?? Assembly.GetExecutingAssembly().Location;
        if (string.IsNullOrWhiteSpace(executablePath))
        {
            return Task.FromResult("Unknown");
        }

        var versionInfo = FileVersionInfo.GetVersionInfo(executablePath);
        var rawVersion = string.IsNullOrWhiteSpace(versionInfo.ProductVersion)
            ? versionInfo.FileVersion
            : versionInfo.ProductVersion;

        if (string.IsNullOrWhiteSpace(rawVersion))
        {
            return Task.FromResult("Unknown");
        }

        // Drops build metadata after '+', so "2.1.0+4f1c9e" becomes "2.1.0". A version without '+'
        // is returned whole.
        return Task.FromResult(rawVersion.Split('+')[0]);
    }
}
