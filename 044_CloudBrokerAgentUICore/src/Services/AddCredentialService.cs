using System.Text.Json;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.Core.Services;

/// <summary>
/// Adds a credential for a plug-in; the agent answers "Success", or refuses with its reason.
/// </summary>
public class AddCredentialService : IAddCredentialService
{
    private readonly IApiService _apiService;
    private readonly ApiSettings _apiSettings;

    public AddCredentialService(IApiService apiService, IOptions<ApiSettings> apiSettings)
    {
        _apiService = apiService;
        _apiSettings = apiSettings.Value;
    }

    public async Task<string?> AddCredentialAsync(string pluginType, string description, string credentials, bool isEnabled,
        bool lacEnabled, bool localStorageEnabled, SampleRateOptions sampleRateOptions)
    {
        var credentialsDto = new CredentialsDto
        {
            PluginType = Enum.Parse<PluginType>(pluginType),
            Description = description,
            // JSON text; none (a new service, whose login comes later) goes as an empty object, the
            // form the agent's validator takes.
            Credentials = JsonSerializer.Deserialize<JsonElement>(string.IsNullOrEmpty(credentials) ? "{}" : credentials),
            IsEnabled = isEnabled,
            LACEnabled = lacEnabled,
            LocalStorageEnabled = localStorageEnabled,
            sso = string.Empty,
            SampleRateOptions = sampleRateOptions
        };
        return await _apiService.PostAsync(_apiSettings.BaseUrl + "/api/v1/Credentials", credentialsDto);
    }
}
