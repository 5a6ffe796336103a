/*
 * Posts content through a named HttpClient whose name comes from AuthConfig.AuthClientName, so the
 * factory configuration for that name decides its handlers and settings.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using BravaTia.ExtPlatformService.Common.WebClient;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;

namespace BravaTia.ExtPlatformService.Common.WebClient
{
    public class JalderenSecureWebClient : IWebClient
    {
        private readonly HttpClient _httpClient;

        public JalderenSecureWebClient(IHttpClientFactory httpClientFactory, IOptions<AuthConfig> config)
        {
   
            // Created once per instance and reused for every PostAsync call.
            _httpClient= httpClientFactory.CreateClient(config.Value.AuthClientName);

        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            return await _httpClient.PostAsync(requestUri, content);
        }
    }
}
