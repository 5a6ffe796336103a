/*
 * Contract for REST calls by HTTP verb: each verb has a variant that returns the body as a string
 * and a generic one that returns a typed T. PostAsyncWithResponse hands back the whole RestSharp
 * RestResponse, and PutAsync<T> still returns a string.
 */
using RestSharp;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IApiService
{
    Task<string> GetAsync(string endpoint);
    Task<T> GetAsync<T>(string getEndpoint, object? payload = null);
    Task<string> PostAsync(string endpoint, object? payload);
    Task<T> PostAsync<T>(string endpoint, object? payload);
    Task<RestResponse> PostAsyncWithResponse(string endpoint, object? payload);
    Task<string> PutAsync(string endpoint, object payload);
    Task<string> PutAsync<T>(string endpoint, object? payload);
    Task<T> PutGenericAsync<T>(string endpoint, object? payload);
    Task<string> DeleteAsync(string endpoint, object payload);
    Task<T> DeleteAsync<T>(string endpoint, object? payload);
}
