/*
 * Supplies Google API HTTP clients built by the library's default HttpClientFactory, changing only
 * their timeout, given in seconds and 30 by default.
 */
using Google.Apis.Http;
using System;

namespace BravaTia.Ldap.GoogleDS
{
    public class GoogleHttpClientFactory : IHttpClientFactory
    {
        private readonly int _httpClientTimeout;

        public GoogleHttpClientFactory(int httpClientTimeout = 30)
        {
            _httpClientTimeout = httpClientTimeout;
        }

        public ConfigurableHttpClient CreateHttpClient(CreateHttpClientArgs args)
        {
            ConfigurableHttpClient httpClient = new HttpClientFactory().CreateHttpClient(args);
            httpClient.Timeout = TimeSpan.FromSeconds(_httpClientTimeout);

            return httpClient;
        }
    }
}
