/*
 * Checks per user whether a request can be sent, and records a user in a cache.
 */
using System.Threading.Tasks;

namespace BravaTia.Shared.DI;

public interface IReleaseLicenseRequestsDataService
{
    Task<bool> CanSendRequest(string username);
    Task AddToCache(string username);
}
