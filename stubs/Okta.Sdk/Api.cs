// Stands in for Okta.Sdk.Api's UserApi and GroupApi list calls: GET /api/v1/users,
// /api/v1/users/{id}/groups, /api/v1/groups and /api/v1/groups/{id}/users on the configured
// Okta domain with the configured bearer token. Each answer carries its headers (the Link header
// names the next page); an answer other than 2xx comes back as a response with its status code
// and raw body, which the callers check.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Okta.Sdk.Client;
using Okta.Sdk.Model;

namespace Okta.Sdk.Api
{
    public abstract class OktaApiBase
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web);
        private readonly Configuration _configuration;

        protected OktaApiBase(Configuration configuration)
        {
            _configuration = configuration;
        }

        protected async Task<ApiResponse<List<T>>> GetListAsync<T>(string path, params (string Name, object Value)[] query)
        {
            var queryString = string.Join("&", query.Where(q => q.Value != null)
                .Select(q => q.Name + "=" + System.Uri.EscapeDataString(q.Value.ToString())));
            var request = new HttpRequestMessage(HttpMethod.Get, _configuration.Url(queryString.Length > 0 ? path + "?" + queryString : path));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Every mode other than SSWS sends AccessToken as a bearer token; in PrivateKey mode
            // the real SDK fetches the token itself, so here AccessToken must already hold one.
            request.Headers.Authorization = _configuration.AuthorizationMode == AuthorizationMode.SSWS
                ? new AuthenticationHeaderValue("SSWS", _configuration.AccessToken)
                : new AuthenticationHeaderValue("Bearer", _configuration.AccessToken);
            using var response = await Http.SendAsync(request);
            var raw = await response.Content.ReadAsStringAsync();
            var headers = new Multimap<string, string>();
            foreach (var header in response.Headers.Concat(response.Content.Headers))
            {
                headers[header.Key] = header.Value.ToList();
            }
            return new ApiResponse<List<T>>
            {
                StatusCode = response.StatusCode,
                Headers = headers,
                RawContent = raw,
                Data = response.IsSuccessStatusCode ? JsonSerializer.Deserialize<List<T>>(raw, JsonOptions) : new List<T>(),
            };
        }
    }

    public class UserApi : OktaApiBase
    {
        public UserApi(Configuration configuration) : base(configuration)
        {
        }

        public Task<ApiResponse<List<User>>> ListUsersWithHttpInfoAsync(string q = null, string after = null, int? limit = null, string filter = null, string search = null)
            => GetListAsync<User>("api/v1/users", ("q", q), ("after", after), ("limit", limit), ("filter", filter), ("search", search));

        public Task<ApiResponse<List<Group>>> ListUserGroupsWithHttpInfoAsync(string userId)
            => GetListAsync<Group>($"api/v1/users/{System.Uri.EscapeDataString(userId)}/groups");
    }

    public class GroupApi : OktaApiBase
    {
        public GroupApi(Configuration configuration) : base(configuration)
        {
        }

        public Task<ApiResponse<List<Group>>> ListGroupsWithHttpInfoAsync(string q = null, string search = null, string after = null, int? limit = null)
            => GetListAsync<Group>("api/v1/groups", ("q", q), ("search", search), ("after", after), ("limit", limit));

        public Task<ApiResponse<List<User>>> ListGroupUsersWithHttpInfoAsync(string groupId, string after = null, int? limit = null)
            => GetListAsync<User>($"api/v1/groups/{System.Uri.EscapeDataString(groupId)}/users", ("after", after), ("limit", limit));
    }
}
