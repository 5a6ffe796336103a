/*
 * Reads and changes SaaS integrations through the agent's Integration API, using IApiService for
 * each HTTP verb.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;

/// <summary>
/// The recorded SaaS integrations kept by the agent (its Integration endpoints).
/// </summary>
public class IntegrationService : IIntegrationService
{
    private readonly IApiService _apiService;
    private readonly string _url;

    public IntegrationService(IApiService apiService, IOptions<ApiSettings> apiSettings)
    {
        _apiService = apiService;
        // The base URL is joined once here, so later changes to ApiSettings do not reach an
        // existing instance.
        _url = apiSettings.Value.BaseUrl + "/api/v1/Integration";
    }

    public Task<bool> IsDeveloperMode() => _apiService.GetAsync<bool>(_url + "/developer-mode");

    public Task<List<Integration>> GetIntegrations() => _apiService.GetAsync<List<Integration>>(_url);

    public Task<Integration> AddIntegration(Integration integration) => _apiService.PostAsync<Integration>(_url, integration);

    /// <summary>
    /// The id in the path comes from the integration itself, so it must be set before an update.
    /// </summary>
    public Task<Integration> UpdateIntegration(Integration integration)
        => _apiService.PutGenericAsync<Integration>($"{_url}/{integration.Id}", integration);

    /// <summary>
    /// The delete request carries a null body and returns the API's bool result.
    /// </summary>
    public Task<bool> DeleteIntegration(int Id) => _apiService.DeleteAsync<bool>($"{_url}/{Id}", null);
}
