/*
 * Posts content through a plain HttpClient that each instance creates for itself, with no factory
 * or named configuration.
 */
using System.Net.Http;

namespace BravaTia.ExtPlatformService.Common.WebClient
{
    public class SimpleWebClient : IWebClient
    {
        private readonly HttpClient _httpClient = new HttpClient();


        public async System.Threading.Tasks.Task<HttpResponseMessage> PostAsync(  string requestUri,  HttpContent content)
        {
            return await _httpClient.PostAsync(requestUri, content);
        }

    }
}
