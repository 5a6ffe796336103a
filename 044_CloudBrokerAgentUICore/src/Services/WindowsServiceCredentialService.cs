using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Services;

/// <summary>
/// The agent's Windows service must log on as a user (its plug-ins use that user's Chrome profile and
/// saved passwords): a built-in account is reported. Windows only; elsewhere, and for a service that
/// is not installed, there is nothing to check.
/// </summary>
public class WindowsServiceCredentialService : IWindowsServiceCredentialService
{
    private static readonly string[] BuiltInAccounts = ["LocalSystem", @"NT AUTHORITY\LocalService", @"NT AUTHORITY\NetworkService", @"NT AUTHORITY\SYSTEM"];

    public Task<UserCredentialCheckResult> CheckServiceCredentialsAsync(string serviceName, CancellationToken cancellationToken = default)
    {
        if (!OperatingSystem.IsWindows())
        {
            return Task.FromResult(new UserCredentialCheckResult(true));
        }

        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Services\{serviceName}");
        var account = key?.GetValue("ObjectName") as string;
        if (account != null && BuiltInAccounts.Contains(account, StringComparer.OrdinalIgnoreCase))
        {
            return Task.FromResult(new UserCredentialCheckResult(false,
                $"The service '{serviceName}' runs under the built-in account '{account}' instead of a user account."));
        }

        return Task.FromResult(new UserCredentialCheckResult(true));
    }
}
