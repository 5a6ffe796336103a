/*
 * Checks that the remote service can be reached with the given credentials and reports the outcome
 * in a BaseApiResponse. Both public methods first hand the credentials to
 * ServiceNowCredentialsService. They then take the named "MySecuredClient" from the factory and
 * call the given URL joined with the configured path. ValidateResponseMessageAsync maps the
 * reply's status and body onto the response. Any exception becomes a "Connection Test Failed"
 * error through the BaseWorker helpers. HasError false means the test passed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using Microsoft.Extensions.Logging;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.Services.OAuth;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Enum;

namespace BravaTia.ExtPlatformService.Common
{
    public class ConnectionTestWorker : BaseWorker, IConnectionTestWorker
    {
        private readonly ServiceNowCredentialsService _serviceNowCredentialsService;
        private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
        private readonly IHttpClientFactory _httpClientFactory;

        public ConnectionTestWorker(
            IWritableOptions<ExtPlatformServiceConfig> writableConfig, 
            IHttpClientFactory httpClientFactory,
            ServiceNowCredentialsService serviceNowCredentialsService)
        {
            _writableConfig = writableConfig;
            _httpClientFactory = httpClientFactory;
            _serviceNowCredentialsService = serviceNowCredentialsService;
        }

        public async Task<BaseApiResponse> ProcessConnectionTestAsync(ConnectionTestRequest request)
        {
            var apiResponse = new BaseApiResponse();
            try
            {
                // Only the user name and URL go into this log entry; the password does not.
                Log.ForContext<ConnectionTestWorker>().Information(
                    "Test connection to ServiceNow (legacy, Basic authentication). Username: " + request.UserName +
                    " ServiceNow Url: " + request.ServiceUrl);
                
                
                // The legacy request is recast into the configuration request shape, with basic
                // authentication fixed.
                var setCredentials = new GetServiceNowConfigurationRequest()
                {
                    AuthenticationMethod = ServiceNowAuthenticationMethods.BasicAuthentication,
                    UserName = request.UserName,
                    Password = request.Password,
                    ServiceNowUrl = request.ServiceUrl
                };
                
                // The credentials are stored before the client is created and the request is sent,
                // so they are in place for the call.
                await _serviceNowCredentialsService.AddUrl(setCredentials);
                
                var securedClient = _httpClientFactory.CreateClient("MySecuredClient");
                // The URL is built by plain concatenation with no separator handling. The
                // configured path must therefore fit the base, for example a base without a
                // trailing slash and a path that starts with one.
                var response=
                    await securedClient.GetAsync( request.ServiceUrl+ _writableConfig.Value.ServiceNowUrlPath);

                await ValidateResponseMessageAsync(response, apiResponse);
            }
            catch (Exception e)
            {
                // The method still returns normally, now with HasError true and the display text
                // set.
                WriteErrorResponse<ConnectionTestWorker>(apiResponse, e,"Connection Test Failed");
            }

            return apiResponse;
        }
        
        /// <summary>
        /// apiResponse stays unflagged whenever the status is a success, whether or not the body
        /// holds the expected greeting; a mismatch only logs a warning. Each failure branch sets an
        /// error.
        /// </summary>
        private async Task ValidateResponseMessageAsync(HttpResponseMessage response, BaseApiResponse apiResponse)
        {
            if (response.IsSuccessStatusCode)
            {
                var res = await response.Content.ReadAsStringAsync();
                var content = JsonConvert.DeserializeObject<ServiceNowResponse>(res);
                // The greeting must match exactly, including case.
                if (content != null && content.result.message.Equals("hello from ServiceNow"))
                {
                    Log.ForContext<ConnectionTestWorker>().Information("Successfully connected to ServiceNow");
                    return;
                }

                WriteResponse<ConnectionTestWorker>(apiResponse);
            }
            else if (response.ReasonPhrase == "Not Found")
            {
                
                // A 404 is recognised by its reason phrase rather than by its status code. A 404
                // with a different phrase falls through to the generic branch.
                Log.ForContext<ConnectionTestWorker>().Error($"Error:{response.ReasonPhrase}. Request URL:" +
                                                             response.RequestMessage.RequestUri);
                apiResponse.Message = "Error 404. NotFound";
                WriteErrorResponse(apiResponse, "URL is incorrect");
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Log.ForContext<ConnectionTestWorker>().Error("Error:" + response.ReasonPhrase + ". UserName or Password is wrong");
                // On a 401 the body is read as a ServiceNowError. Its detail goes to Message and
                // its message becomes the error text.
                var res = await response.Content.ReadAsStringAsync();
                var error = JsonConvert.DeserializeObject<ServiceNowError>(res);
                apiResponse.Message = error.Error.Detail;
                WriteErrorResponse(apiResponse, error.Error.Message);
            }
            else
            {
                WriteErrorResponse(apiResponse, "Unknown error in Connection Test");
            }
        }
        
        public async Task<BaseApiResponse> ProcessSecuredConnectionTestAsync(GetServiceNowConfigurationRequest request)
        {
            var apiResponse = new BaseApiResponse();
            try
            {
                // Every credential field, including the client id and secret, is copied into a
                // fresh request before it is stored.
                var setCredentials = new GetServiceNowConfigurationRequest()
                {
                    AuthenticationMethod = request.AuthenticationMethod,
                    UserName = request.UserName,
                    Password = request.Password,
                    ServiceNowUrl = request.ServiceNowUrl,
                    ClientId = request.ClientId,
                    ClientSecret = request.ClientSecret
                };
                
                await _serviceNowCredentialsService.AddUrl(setCredentials);
                
                var securedClient = _httpClientFactory.CreateClient("MySecuredClient");
                
                var requestMessage = new HttpRequestMessage(HttpMethod.Get, 
                    request.ServiceNowUrl + _writableConfig.Value.ServiceNowUrlPath);

                // The result is checked the same way as in the legacy path.
                var response = await securedClient.SendAsync(requestMessage);
                await ValidateResponseMessageAsync(response, apiResponse);
            }
            catch (Exception e)
            {
                // The failure is logged here and again inside WriteErrorResponse, so it produces
                // two error entries. The request appears through its ToString.
                Log.ForContext<ConnectionTestWorker>().Error(e, $"Connection test failed for: {request}");
                WriteErrorResponse<ConnectionTestWorker>(apiResponse, e,"Connection Test Failed");
            }

            return apiResponse;
        }
    }
}
