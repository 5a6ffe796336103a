/*
 * Registers ServiceNow instance credentials and sends insert and transform POST requests to those
 * instances. ProcessGetServiceNowConfiguration hands a configuration request to
 * ServiceNowCredentialsService. That must happen before either send method is used for an
 * instance, because both first check that credentials exist for the URL and throw otherwise.
 * Endpoint paths come from the writable ServiceNowConfig and are resolved against the instance
 * URL, and requests go out through the factory's "MySecuredClient" client. Request and response
 * bodies are logged only when Information logging is enabled.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.Services.OAuth;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Enum;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Common.Workers
{

    public class ServiceNowConnectorWorker : IServiceNowConnectorWorker
    {
        private readonly ServiceNowCredentialsService _serviceNowCredentialsService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IWritableOptions<ServiceNowConfig> _writableConfig;
        private readonly ILogger<ServiceNowConnectorWorker> _logger;
        private const string _logSeparator = "########################################";

        public ServiceNowConnectorWorker(
            ServiceNowCredentialsService serviceNowCredentials,
            IHttpClientFactory httpClientFactory,
            IWritableOptions<ServiceNowConfig> writableConfig,
            ILogger<ServiceNowConnectorWorker> logger)
        {
            _serviceNowCredentialsService = serviceNowCredentials;
 
            _httpClientFactory = httpClientFactory;
            _writableConfig = writableConfig;
            _logger = logger;
        }


        public async Task<BaseApiResponse> ProcessGetServiceNowConfiguration(GetServiceNowConfigurationRequest request)
        {
            var response = new BaseApiResponse();
            _logger.LogInformation($"ServiceNow configuration info: {request}");
            // AddUrl ignores a malformed URL without throwing, so the caller still gets a default
            // response. Any other failure in AddUrl propagates from here.
            await _serviceNowCredentialsService.AddUrl(request);
            return response;
        }
        


        public async Task<HttpResponseMessage> SendServiceNowInsertRequest(string serviceNowUrl, string tableName, string request)
        {
            if (_logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation(
                    $"{Environment.NewLine}{_logSeparator} Request to add records to ServiceNow{Environment.NewLine}Instance: {serviceNowUrl}{Environment.NewLine}Table name: {tableName}{Environment.NewLine}Request: {request.BeautifyJson()}");
            }
            // Fails fast with a plain Exception, before any URL is built, when the instance is
            // unknown or its URL is not absolute.
            VerifyCredentialsExist(serviceNowUrl);

            var url = new Uri(new Uri(serviceNowUrl), _writableConfig.Value.ServiceNowInsertEndPoint);
            // Port -1 makes the builder use the scheme's default port, so an explicit port in
            // serviceNowUrl is not kept in the request URI.
            var builder = new UriBuilder(url) { Port = -1 };
            NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);
            query["table_name"] = tableName;
            builder.Query = query.ToString();

            var securedClient = _httpClientFactory.CreateClient("MySecuredClient");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, builder.Uri) { Content = new StringContent(request, Encoding.UTF8, "application/json") };
            
            
            var result = await securedClient.SendAsync(requestMessage);

            // The response body is read here only for logging, and only when Information is
            // enabled.
            if (_logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation(
                    $"{Environment.NewLine}{_logSeparator} Insert request ended{Environment.NewLine}Response: {(await result.Content.ReadAsStringAsync()).BeautifyJson()}{Environment.NewLine}ResponseCode: {result.StatusCode}");
            }

            return result;
        }

        public async Task<HttpResponseMessage> SendServiceNowTransformRequest(string serviceNowUrl)
        {
            if (_logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation($"{Environment.NewLine}{_logSeparator} Request to trigger ServiceNow transformation{Environment.NewLine}Instance: {serviceNowUrl}");
            }

            VerifyCredentialsExist(serviceNowUrl);
            var url = new Uri(new Uri(serviceNowUrl), _writableConfig.Value.ServiceNowTransformEndPoint);
            var builder = new UriBuilder(url) { Port = -1 };

            var securedClient = _httpClientFactory.CreateClient("MySecuredClient");
            // The transform POST is sent with no content.
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, builder.Uri);

            var result = await securedClient.SendAsync(requestMessage);

            if (_logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation(
                    $"{Environment.NewLine}{_logSeparator} Transform request ended{Environment.NewLine}Response: {(await result.Content.ReadAsStringAsync()).BeautifyJson()}{Environment.NewLine}ResponseCode: {result.StatusCode}");
            }

            return result;
        }

        private void VerifyCredentialsExist(string serviceNowUrl)
        {
            // Get keys by the lowercased authority, so any path under a registered instance passes
            // this check.
            var credentialsAndTokenEx = _serviceNowCredentialsService.Get(serviceNowUrl);
            if (credentialsAndTokenEx == null)
            {
                throw new Exception("Missing credentials");
            }
        }



    }
}
