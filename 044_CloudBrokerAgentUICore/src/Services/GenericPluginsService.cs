/*
 * Reads two pieces of agent data under /api/v1/Generics: the detailed plugin list and the local
 * storage path. Each method fetches the body as a raw string and deserializes it with
 * System.Text.Json, and neither catches errors, so they reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.Core.Services
{
    public class GenericPluginsService : IGenericPluginsService
    {
        private readonly IApiService _apiService;
        private readonly ApiSettings _apiSettings;

        public GenericPluginsService(IApiService apiService, IOptions<ApiSettings> apiSettings)
        {
            _apiService = apiService;
            _apiSettings = apiSettings.Value;
        }
        public async Task<List<PluginDetailedDto>> GetGenericPluginDetails()
        {
            string url = _apiSettings.BaseUrl + "/api/v1/Generics/plugins/details";
            var result = await _apiService.GetAsync(url);

            return JsonSerializer.Deserialize<List<PluginDetailedDto>>(result);
        }

        public async Task<string> GetLocalStoragePathDetails()
        {
            string url = _apiSettings.BaseUrl + "/api/v1/Generics/LocalStoragePath/details";
            var result = await _apiService.GetAsync(url);

            // The body must be a JSON string with its quotes; an unquoted value makes Deserialize
            // throw JsonException to the caller.
            return JsonSerializer.Deserialize<string>(result);
        }
    }
}
