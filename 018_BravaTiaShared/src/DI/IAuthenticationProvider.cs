/*
 * Supplies the customer id, an access token with a force flag, the server URL and a token-kind
 * check.
 */
using System.Threading.Tasks;

namespace BravaTia.Shared.DI;

public interface IAuthenticationProvider
{
    string CustomerId { get; }
    Task<string> GetAccessToken(bool force = false);
    Task<string> GetServerUrl();
    Task<bool> IsPersonalDashboardToken();
}
