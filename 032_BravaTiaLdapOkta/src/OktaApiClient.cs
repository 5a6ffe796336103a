/*
 * Talks to Okta through the SDK's UserApi and GroupApi to list users, groups and group members,
 * search users by login and groups by name, and read a user's groups. Each call first builds a
 * bearer-token Configuration from a cached OAuth token, obtained with the client ID and JSON web
 * key through the private-key flow. A 401 response forces a token refresh and repeats the call,
 * and GetBearerTokenAsync limits how many forced refreshes may happen. Listing calls gather every
 * page by following the after cursor in each response's Link header.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using Okta.Sdk.Model;
using Okta.Sdk.Api;
using Okta.Sdk.Client;

namespace BravaTia.Ldap.Okta
{
    public class OktaApiClient : Interfaces.IOktaApiClient
    {
        /// <summary>
        /// Base URI with https and the default port; every SDK Configuration uses it as OktaDomain.
        /// </summary>
        private readonly string _oktaUriString;
        private readonly string _oktaClientId;
        private readonly string _oktaJsonWebKey;

        /// <summary>
        /// Forced token refreshes since the last reset; GetBearerTokenAsync throws once this passes
        /// 3.
        /// </summary>
        private int _retryCount;
        /// <summary>
        /// Cached bearer token, reused until a 401 forces a new one.
        /// </summary>
        private string _oktaOauthToken;
        /// <summary>
        /// Time of the last forced refresh; a non-forced token request more than 15 minutes later
        /// resets _retryCount.
        /// </summary>
        private DateTime _lastRetryTime = DateTime.Now;

        /// <summary>
        /// Scopes requested with the token: read access to users and groups.
        /// </summary>
        private readonly HashSet<string> _oktaScopes = new HashSet<string> {"okta.users.read", "okta.groups.read"};

        public OktaApiClient(string oktaDomain, string oktaClientId, string oktaJsonWebKey)
        {
            var builder = new UriBuilder(oktaDomain);
            builder.Scheme = "https";
            builder.Port = -1;
            _oktaUriString = builder.Uri.ToString();
            _oktaClientId = oktaClientId;
            _oktaJsonWebKey = oktaJsonWebKey;
        }

        public async Task<bool> CheckConnection()
        {
            // Asks for a single user; only status 200 gives true, and a 401 here does not trigger
            // a token refresh.
            var oktaConfig = await GetOktaApiTokenConfig();
            var result = await new UserApi(oktaConfig)
                .ListUsersWithHttpInfoAsync(limit: 1);
            
            return result.StatusCode == HttpStatusCode.OK ? true : false;
        }
        public async Task<IEnumerable<User>> GetAllUsers(int pageSize, IEnumerable<string> propertiesToSync)
        {
            var oktaConfig = await GetOktaApiTokenConfig();
            var allUsersResponse = await new UserApi(oktaConfig)
                .ListUsersWithHttpInfoAsync(limit: pageSize);
            
            
            // A 401 forces a new token and repeats the whole call; the recursion ends because
            // GetBearerTokenAsync throws after too many forced refreshes.
            if (allUsersResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await GetAllUsers(pageSize, propertiesToSync);
            }
            
            
            if (allUsersResponse.StatusCode != HttpStatusCode.OK)
            {
                throw new OktaException("Status code with error when listing users, message: " + allUsersResponse.RawContent);
            }
            
            // The pages after the first follow the Link header's next cursor, pageSize users each.
            return await WithFollowingPages(allUsersResponse,
                after => new UserApi(oktaConfig).ListUsersWithHttpInfoAsync(after: after, limit: pageSize),
                "Status code with error when listing users, message: ");
        }

        public  async Task<IEnumerable<Group>> GetAllGroups(int pageSize)
        {
            var oktaConfig = await GetOktaApiTokenConfig();
            var allGroupsResponse = await new GroupApi(oktaConfig)
                .ListGroupsWithHttpInfoAsync(limit: pageSize);


            if (allGroupsResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await GetAllGroups(pageSize);
            }
            
            if (allGroupsResponse.StatusCode != HttpStatusCode.OK)
            {
                throw new OktaException("Status code with error when listing groups, message: " + allGroupsResponse.RawContent);
            }
            
            // Like GetAllUsers, the pages after the first follow the Link header's next cursor.
            return await WithFollowingPages(allGroupsResponse,
                after => new GroupApi(oktaConfig).ListGroupsWithHttpInfoAsync(after: after, limit: pageSize),
                "Status code with error when listing groups, message: ");
        }

        public async Task<IEnumerable<User>> GetUsersByGroup(string groupId, int pageSize)
        {
            var oktaConfig = await GetOktaApiTokenConfig();
            var listGroupsResponse = await new GroupApi(oktaConfig).ListGroupUsersWithHttpInfoAsync(groupId, limit: pageSize);

            if (listGroupsResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await GetUsersByGroup(groupId, pageSize);
            }

            if (listGroupsResponse.StatusCode != HttpStatusCode.OK)
            {
                throw new OktaException("Status code with error when listing group users, message: " + listGroupsResponse.RawContent);
            }

            // Collects every page of the group's members, each page requested with the same
            // groupId and pageSize.
            return await WithFollowingPages(listGroupsResponse,
                after => new GroupApi(oktaConfig).ListGroupUsersWithHttpInfoAsync(groupId, after: after, limit: pageSize),
                "Status code with error when listing group users, message: ");
        }

        public async Task<Group> GetGroupByName(string groupName)
        {
            var oktaConfig = await GetOktaApiTokenConfig();
            // Exact-match search on profile.name, with the group name escaped first.
            var filter = GetGroupSearchQuery(groupName);

            var result = await new GroupApi(oktaConfig).ListGroupsWithHttpInfoAsync(search: filter);

            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await GetGroupByName(groupName);
            }

            // No match throws; with several matches the first one returned is used.
            if (result.Data.Any() is false)
            {
                throw new OktaException($"No group with the name ${groupName} was found");
            }
            return result.Data.FirstOrDefault();
        }

        public async Task<User> FindUserByName(string username)
        {
            // Searches for the single login; null when Okta returns no user.
            return (await FindUsersByName(new List<string> {username})).FirstOrDefault();
        }

        public async Task<IEnumerable<Group>> GetUserGroups(User user)
        {
            var oktaConfig = await GetOktaApiTokenConfig();
            
            // A user's groups come from the user endpoint in one request, with no further pages
            // fetched.
            var groupApi = new UserApi(oktaConfig);
            var result = await groupApi.ListUserGroupsWithHttpInfoAsync(user.Id);
            
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await GetUserGroups(user);
            }
            
            if (result.StatusCode != HttpStatusCode.OK)
            {
                throw new OktaException("Unable to get groups for user " + user.Id);
            }
            
            return result.Data as IEnumerable<Group>;
        }

        public async Task<IEnumerable<User>> FindUsersByName(IEnumerable<string> usernames)
        {
            var oktaConfig = await GetOktaApiTokenConfig();

            // All logins go into one OR filter and one request; no further pages of matches are
            // fetched.
            var filter = GetUserSearchQuery(usernames);
            var result = await new UserApi(oktaConfig).ListUsersWithHttpInfoAsync(search: filter);

            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                await GetBearerTokenAsync(true);
                return await FindUsersByName(usernames);
            }
            
            return result.Data;
        }

        private async Task<Configuration> GetOktaApiTokenConfig()
        {
            // A new Configuration per call, carrying the cached or newly fetched bearer token.
            return new Configuration{
                OktaDomain = _oktaUriString,
                AuthorizationMode = AuthorizationMode.BearerToken,
                AccessToken = await GetBearerTokenAsync()
            };
        }
        
        private async Task<string> GetBearerTokenAsync(bool forceRefresh = false)
        {
            // The 15-minute reset of _retryCount happens only on non-forced calls, so quick
            // successive forced refreshes keep counting up.
            if (forceRefresh is false)
            {
                if (DateTime.Now.Subtract(_lastRetryTime).TotalMinutes > 15)
                {
                    _retryCount = 0;
                }    
            }
            
            if (string.IsNullOrEmpty(_oktaOauthToken) is false && forceRefresh is false)
            {
                return _oktaOauthToken;
            }

            // Forced refreshes raise _retryCount to 1, 2, 3 and 4; the fifth finds 4 > 3 and
            // throws. While the count stays above 3, this also stops a non-forced fetch when no
            // token is cached.
            if (_retryCount > 3)
            {
                throw new OktaException($"Retry count exceeded, it means that after refreshing the token still get unauthorized status code from Okta. Check the credentials, or permission to read users and groups");
            }

            if (forceRefresh)
            {
                _retryCount++;
                _lastRetryTime = DateTime.Now;
            }
            
            // Requests the token with the private-key flow, authenticating the client ID with the
            // JSON web key and asking for _oktaScopes.
            var tokenProvider = new DefaultOAuthTokenProvider(
                new Configuration {
                    OktaDomain = _oktaUriString,
                    AuthorizationMode = AuthorizationMode.PrivateKey,
                    ClientId = _oktaClientId,
                    Scopes = _oktaScopes,
                    PrivateKey = new JsonWebKeyConfiguration(_oktaJsonWebKey)
                }
            );
        
            var accessToken = await tokenProvider.GetAccessTokenAsync();

            // An empty token throws and leaves the cached token unchanged.
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new OktaException("Failed to get okta oauth token");
            }
            _oktaOauthToken = accessToken;

            return _oktaOauthToken;
        }

        private string GetUserSearchQuery(IEnumerable<string> logins)
        {
            // Logins "a" and "b" give: profile.login eq "a" or profile.login eq "b"; no logins
            // give an empty string.
            var builder = new StringBuilder();
            var firstFilter = true;
            foreach (var login in logins)
            {
                if (firstFilter is false)
                {
                    builder.Append(" or ");
                }

                // Backslashes and double quotes in a login are escaped inside the quoted literal.
                builder.Append($"profile.login eq \"{EscapeSearchValue(login)}\"");

                firstFilter = false;
            }
            
            return builder.ToString();
        }
        
        private string GetGroupSearchQuery(string login)
        {
            // A group named Sales gives: profile.name eq "Sales".
            return $"profile.name eq \"{EscapeSearchValue(login)}\"";
        }

        /// <summary>
        /// The first page's entries followed by those of each next page that getPage reads from its
        /// after cursor; a later page with an error status throws as the first one does.
        /// </summary>
        private static async Task<List<T>> WithFollowingPages<T>(ApiResponse<List<T>> response,
            Func<string, Task<ApiResponse<List<T>>>> getPage, string errorMessage)
        {
            var items = new List<T>(response.Data);
            // Each round reads the cursor from the latest response, so the loop ends at the first
            // page with no next link; a non-200 page, 401 included, throws instead of refreshing
            // the token.
            for (var after = GetNextPageCursor(response); after != null; after = GetNextPageCursor(response))
            {
                response = await getPage(after);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new OktaException(errorMessage + response.RawContent);
                }
                items.AddRange(response.Data);
            }
            return items;
        }

        /// <summary>
        /// The after cursor of the page a Link header names rel="next", e.g.
        /// &lt;https://host/api/v1/users?after=00u2&amp;limit=2&gt;; rel="next"; null on the last page.
        /// </summary>
        private static string GetNextPageCursor<T>(ApiResponse<T> response)
        {
            // Null headers or no next link leave next null, and null is returned.
            var next = response.Headers?
                .Where(header => header.Key.Equals("Link", StringComparison.OrdinalIgnoreCase))
                .SelectMany(header => header.Value)
                .Select(link => System.Text.RegularExpressions.Regex.Match(link, "<([^>]*)>\\s*;\\s*rel=\"next\""))
                .FirstOrDefault(match => match.Success);
            var after = next?.Groups[1].Value.Split('?', '&').FirstOrDefault(parameter => parameter.StartsWith("after="));
            return after == null ? null : Uri.UnescapeDataString(after.Substring("after=".Length));
        }

        private static string EscapeSearchValue(string value)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again: a"b\c becomes a\"b\\c.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
