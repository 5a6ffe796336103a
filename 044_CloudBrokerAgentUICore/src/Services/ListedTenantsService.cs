/*
 * Calls the agent's WhiteList API for one credential through IApiService, building each URL from
 * ApiSettings.BaseUrl and the credential id.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.Core.Services;

/// <summary>
/// A credential's tenants (available and whitelisted) through the agent's WhiteList endpoints.
/// </summary>
public class ListedTenantsService : IListedTenantsService
{
    private readonly IApiService _apiService;
    private readonly ApiSettings _apiSettings;

    public ListedTenantsService(IApiService apiService, IOptions<ApiSettings> apiSettings)
    {
        _apiService = apiService;
        // The settings object is captured once, and BaseUrl is read from it on every call.
        _apiSettings = apiSettings.Value;
    }

    public Task<ListedTenantsData> GetListedTenantsDataByCredentialId(int credentialId)
        => _apiService.GetAsync<ListedTenantsData>($"{_apiSettings.BaseUrl}/api/v1/WhiteList/ByCredentialId/{credentialId}");

    /// <summary>
    /// The import request has a null body; the credential id in the path is its only input.
    /// </summary>
    public Task<ListedTenantsData> ImportListedTenantsDataByCredentialId(int credentialId)
        => _apiService.PostAsync<ListedTenantsData>($"{_apiSettings.BaseUrl}/api/v1/WhiteList/ImportByCredentialId/{credentialId}", null);

    /// <summary>
    /// Posts the list of whitelisted entries as the body and returns no data.
    /// </summary>
    public Task UpdateListedTenantsDataByCredentialId(int credentialId, IList<string> whiteListedData)
        => _apiService.PostAsync($"{_apiSettings.BaseUrl}/api/v1/WhiteList/UpdateByCredentialId/{credentialId}", whiteListedData);
}
