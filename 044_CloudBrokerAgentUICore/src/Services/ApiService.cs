using System.Text.Json;
using CloudBrokerAgentUI.Core.Interfaces;
using RestSharp;
using RestSharp.Serializers.Json;

namespace CloudBrokerAgentUI.Core.Services;

/// <summary>
/// The agent's web API over RestSharp. Callers pass whole URLs (base URL + path). Answers are read
/// case-insensitively (the agent writes camelCase); a payload goes as the JSON body, on DELETE too.
/// The plain verbs throw on a failed status; PostAsyncWithResponse hands the response back as it is.
/// </summary>
public class ApiService : IApiService
{
    private readonly RestClient _client = new(new RestClientOptions(),
        configureSerialization: s => s.UseSystemTextJson(new JsonSerializerOptions(JsonSerializerDefaults.Web)));

    public async Task<string> GetAsync(string endpoint)
        => (await _client.GetAsync(Request(endpoint, null))).Content;

    public async Task<T> GetAsync<T>(string getEndpoint, object? payload = null)
        => await _client.GetAsync<T>(Request(getEndpoint, payload));

    public async Task<string> PostAsync(string endpoint, object? payload)
        => (await _client.PostAsync(Request(endpoint, payload))).Content;

    public async Task<T> PostAsync<T>(string endpoint, object? payload)
        => await _client.PostAsync<T>(Request(endpoint, payload));

    public Task<RestResponse> PostAsyncWithResponse(string endpoint, object? payload)
        => _client.ExecutePostAsync(Request(endpoint, payload));

    public async Task<string> PutAsync(string endpoint, object payload)
        => (await _client.PutAsync(Request(endpoint, payload))).Content;

    public async Task<string> PutAsync<T>(string endpoint, object? payload)
        => (await _client.PutAsync(Request(endpoint, payload))).Content;

    public async Task<T> PutGenericAsync<T>(string endpoint, object? payload)
        => await _client.PutAsync<T>(Request(endpoint, payload));

    public async Task<string> DeleteAsync(string endpoint, object payload)
        => (await _client.DeleteAsync(Request(endpoint, payload))).Content;

    public async Task<T> DeleteAsync<T>(string endpoint, object? payload)
        => await _client.DeleteAsync<T>(Request(endpoint, payload));

    private static RestRequest Request(string endpoint, object? payload)
    {
        var request = new RestRequest(endpoint);
        if (payload != null)
        {
            request.AddJsonBody(payload);
        }
        return request;
    }
}
