/*
 * Maps usernames to the server's numeric user ids through a process-wide cache of user lists keyed
 * by the authentication provider's customer id. GetUserId fills a customer's entry from
 * users/lookup on first use, and on a miss refetches once before giving up, so users added after
 * the cache was filled are still found. GetUsersLookup hits the same endpoint uncached and passes
 * its result through.
 */
using BravaTia.Shared.Models;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using System.Collections.Concurrent;
using BravaTia.Shared.Models.Server.Requests;
using BravaTia.Shared.Models.Server.Responses;
using BravaTia.Shared.Domain;
using System.Net;

namespace BravaTia.EUS.Services
{
    public sealed class UserService : IUserService
    {
        /// <summary>
        /// Static, so every instance shares one cache; entries live for the process and are only
        /// replaced, never removed.
        /// </summary>
        private static ConcurrentDictionary<string, List<User>> _customersToUsersDictionary;
        private readonly IAuthenticationProvider _authenticationProvider;
        private ILogger Logger { get; }
        private IHttpManager HttpManager { get; }

        public UserService(ILogger logger, IHttpManager httpManager, IAuthenticationProvider authenticationProvider)
        {
            Logger = logger;
            HttpManager = httpManager;
            _authenticationProvider = authenticationProvider;

            if (_customersToUsersDictionary == null)
            {
                _customersToUsersDictionary = new ConcurrentDictionary<string, List<User>>();
            }
        }

        /// <summary>
        /// customerId appears only in the log line; the lookup request itself carries no customer
        /// parameter. Returns null when the call fails or has no Data.
        /// </summary>
        private async Task<List<User>> GetUsers(string customerId)
        {
            var usersResult = await HttpManager.GetJsonAsync<UsersLookupResponse>("users/lookup");
            Logger.Info(FunctionalPart.General, $"For customer {customerId} got users {usersResult?.Data?.Data?.Count}");
            return usersResult?.Data?.Data;
        }

        public async Task<int?> GetUserId(string username)
        {
            try
            {
                var customerId = _authenticationProvider.CustomerId;

                // The first call for a customer stores whatever GetUsers returns, possibly null;
                // TryAdd keeps the existing entry if a concurrent call added one first.
                if (!_customersToUsersDictionary.TryGetValue(customerId, out var _))
                {
                    _customersToUsersDictionary.TryAdd(customerId, await GetUsers(customerId));
                }
                // Names match case-insensitively with the invariant culture; a null list yields a
                // null user through the ?. operator and falls into the refresh.
                var user = _customersToUsersDictionary[customerId]?.FirstOrDefault(u => u.Name.Equals(username, StringComparison.InvariantCultureIgnoreCase));
                if (user == null)
                {
                    Logger.Warning(FunctionalPart.General, $"Username {username} not found for customer {customerId}. Refreshing Users.");
                    var customers = await GetUsers(customerId);
                    // A failed refresh leaves the old list in place instead of overwriting it with
                    // null.
                    if (customers != null)
                    {
                        _customersToUsersDictionary[customerId] = customers;
                    }

                    user = _customersToUsersDictionary[customerId]?.FirstOrDefault(u => u.Name.Equals(username, StringComparison.InvariantCultureIgnoreCase));
                }

                if (user == null)
                {
                    Logger.Error(FunctionalPart.General, "Cannot find userId for userName " + username + " for customer " + customerId);
                }
                else
                {
                    Logger.Info(FunctionalPart.General, $"Found userId {user?.Id} for userName {username} for customer {customerId}");
                }

                return user?.Id;
            }
            catch (Exception ex)
            {
                // Any exception, including from the HTTP call, is logged and reported as null, the
                // same as an unknown user.
                Logger.Error(FunctionalPart.General, "Failed to get the user.\nError: " + ex.Message);
                return null;
            }
        }

        public async Task<ServiceResult<LookupResponse>> GetUsersLookup()
        {
            var lookupResult = await HttpManager.GetJsonAsync<LookupResponse>("users/lookup");
            // Failures are rewrapped with status 500 and the original errors in the message;
            // successes are returned untouched.
            if (!lookupResult.Success)
            {
                return ServiceResult<LookupResponse>
                    .Create()
                    .FailResult($"Failed to get users lookup: {lookupResult.ErrorsToString()}", HttpStatusCode.InternalServerError);
            }
            return lookupResult;
        }
    }
}
