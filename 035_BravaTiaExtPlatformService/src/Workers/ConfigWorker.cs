/*
 * Reads and saves the service's connection settings for the BravaTia server and its proxy, keeping
 * stored credentials encrypted through the crypto service. Saving a connection first runs the same
 * HTTP test as TestConnectionAsync. Only if that test succeeds does it persist the URL and ACL
 * flag and then trigger integration processing, the properties file update and keep-alive
 * scheduling on the other workers. Every public method catches its own exceptions and reports them
 * in the returned response object. SaveConnectionAsync hands the request to UpdateConfig through
 * the _request field, which therefore holds the most recently saved request.
 */
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Exceptions;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using BravaTia.ApiModels.ServiceNow;
using Serilog;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Workers
{
    public class ConfigWorker : BaseWorker, IConfigWorker
    {
        private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
        private readonly IWritableOptions<ProxySettings> _writableProxySettings;
        private readonly WebRequestHelper _helper;
        private readonly IScheduledJobsWorker _jobsWorker;
        private readonly ISyncWorker _syncWorker;
        private readonly ICryptoService _cryptoService;
        private const string TestBravaTiaConnectionApi = "api/v1/service-now/connect";
        /// <summary>
        /// Set by SaveConnectionAsync just before UpdateConfig reads it, and kept between calls.
        /// </summary>
        private SaveConfigRequest _request;

        public ConfigWorker(IWritableOptions<ExtPlatformServiceConfig> writableConfig,
            IWritableOptions<ProxySettings> writableProxySettings, 
            WebRequestHelper helper, 
            IScheduledJobsWorker jobsWorker,
            ISyncWorker syncWorker,
            ICryptoService cryptoService)
        {
            _writableConfig = writableConfig;
            _writableProxySettings = writableProxySettings;
            _helper = helper;
            _jobsWorker = jobsWorker;
            _syncWorker = syncWorker;
            // Key and Iv are set on the injected crypto service before it is stored, so every
            // Encrypt and Decrypt call in this class uses them; the assignment changes the
            // injected instance itself.
            cryptoService.Key = EncryptKeys.Key;
            cryptoService.Iv = EncryptKeys.Iv;
            _cryptoService = cryptoService;
        }

        public ConfigResponse GetConfig()
        {
            // Created before the try so the catch has an object to write the error into; on
            // failure the caller gets this empty response with error details instead of partial
            // values.
            var response = new ConfigResponse();
            try
            {
                response = new ConfigResponse
                {
                    Address = _writableConfig.Value.JalderenApiUrl,
                    User = _cryptoService.Decrypt(_writableConfig.Value.JalderenApiUser),
                    Password = _cryptoService.Decrypt(_writableConfig.Value.JalderenApiPassword),
                    UseAcl = _writableConfig.Value.JalderenApiUseAcl,
                };
            }
            catch (Exception e)
            {
                WriteErrorResponse<ConfigWorker>(response, e, "Error getting configuration");
            }

            return response;
        }

        public ProxySettingsResponse GetProxySettings()
        {
            var response = new ProxySettingsResponse();
            try
            {
                var userName = _writableProxySettings.Value.UserName;
                // Decryption failure is swallowed, so a user name that cannot be decrypted comes
                // back exactly as stored rather than failing the call.
                try
                {
                    userName = _cryptoService.Decrypt(userName);
                }
                catch { }

                // The password is not copied into the response; only the user name is returned.
                response = new ProxySettingsResponse
                {
                    UseProxy = _writableProxySettings.Value.UseProxy,
                    ProxyUrl = _writableProxySettings.Value.ProxyUrl,
                    UseCredentials = _writableProxySettings.Value.UseCredentials,
                    UserName = userName,
                };
            }
            catch (Exception e)
            {
                WriteErrorResponse<ConfigWorker>(response, e, "Error getting configuration");
            }

            return response;
        }

        public async Task<BaseApiResponse> TestConnectionAsync(SaveConfigRequest request)
        {
            Log.ForContext<ConfigWorker>().Information($"TestConnectionAsync. request={request}");
            var apiResponse = new BaseApiResponse();

            try
            {
                // The validated address is written back into the request object, so
                // SaveConnectionAsync and UpdateConfig later see the normalized value.
                request.Address = _helper.ValidateAddress(request.Address);
                var url = request.Address + TestBravaTiaConnectionApi;
                var responseMessage = await _helper.GetAsync(url);
                var responseBody = await responseMessage.Content.ReadAsStringAsync();
                // Only a success status leads to parsing the body for the licence flag. A 401
                // becomes a specific error without throwing. Every other status is turned into an
                // exception, so the catch below logs it and returns the generic connection
                // message.
                if (responseMessage.IsSuccessStatusCode)
                    return GetSuccessConnectionApiResponse(responseBody);

                if(responseMessage.StatusCode == HttpStatusCode.Unauthorized)
                    return new BaseApiResponse {HasError = true, ErrorMessage = "BravaTia authorization error"};
                
                throw new Exception($"BravaTia API responded with error. request.Address={request.Address}" +
                                    $", status={responseMessage.StatusCode}, message={responseBody}");
            }
            catch(Exception e)
            {
                WriteErrorResponse<ConfigWorker>(apiResponse, e, "Failed to establish a connection to BravaTia Server. Server might be down or invalid URL.");
            }

            return apiResponse;
        }

        private static BaseApiResponse GetSuccessConnectionApiResponse(string responseBody)
        {
            // Malformed JSON throws here and is handled by the catch in TestConnectionAsync; a
            // body that deserializes to null, such as an empty string or the literal null, is
            // reported as a parse error instead.
            var testConnectionResponse = JsonConvert.DeserializeObject<ServiceNowTestConnectionResponse>(responseBody);

            if (testConnectionResponse == null)
            {
                Log.ForContext<ConfigWorker>().Error($"GetTestConnectionResponse error to parse BravaTia server response." +
                                                     $"responseBody={responseBody} ");
                return new BaseApiResponse { HasError = true, ErrorMessage = "Error parsing BravaTia test connection response" };

            }

            // A reachable server counts as success only when it reports the ServiceNow licence
            // flag as true.
            if (testConnectionResponse.IsServiceNowLicensed)
               return new BaseApiResponse { HasError = false }; 

            return new BaseApiResponse { HasError = true, ErrorMessage = "ServiceNow is not licensed in BravaTia server" };
        }

        public async Task<BaseApiResponse> SaveConnectionAsync(SaveConfigRequest saveRequest)
        {
            // Stored for UpdateConfig, which reads the request from this field rather than from a
            // parameter.
            _request = saveRequest;

            // The connection is tested before anything is persisted; a failed test returns its own
            // error and leaves the saved configuration unchanged.
            var apiResponse = await TestConnectionAsync(saveRequest); 
            if (apiResponse.HasError) 
                return apiResponse;

            try
            {
                // The steps run in order: persist URL and ACL flag, run integration processing,
                // update the properties file, then schedule the keep-alive job. A failure in a
                // later step leaves the earlier steps, including the saved configuration, in
                // effect.
                UpdateConfig();
                await _syncWorker.ProcessServiceNowIntegrationAsync(false);
                await _syncWorker.UpdateKettlePropertiesFile();
                await _jobsWorker.SchedulerKeepAliveJob();
            }
            catch (Exception e)
            {
                // The error is written into the response object returned by the successful test,
                // so HasError is set on that same object, with a user-facing message chosen from
                // the exception type.
                WriteErrorResponse<ConfigWorker>(apiResponse, e, $"ConfigWorker:SaveConnectionAsync error. request data: {saveRequest}", GetDisplayErrorMessage(e));
            }

            return apiResponse;
        }

        /// <summary>
        /// Maps the two known exception types to display messages; any other exception type gets
        /// the generic saving message.
        /// </summary>
        private static string GetDisplayErrorMessage(Exception e)
        {
            var errorMessage = "Error saving information";
            switch (e)
            {
                case FirebirdException _:
                    errorMessage = "BravaTia Server with Firebird DB doesn't support External Platform";
                    break;

                case BravaTiaConnectionException _:
                    errorMessage = "Failed to establish a connection to BravaTia Server. Server might be down";
                    break;
            }

            return errorMessage;
        }

        private void UpdateConfig()
        {
            _request.Address = _helper.ValidateAddress(_request.Address);
            // Only the URL and the ACL flag are written; the stored user and password are left as
            // they were.
            _writableConfig.Update(opt => 
            {
                opt.JalderenApiUrl = _request.Address;
                opt.JalderenApiUseAcl = _request.UseAcl;
            });
        }

        public BaseApiResponse SaveProxySettings(SaveProxySettingsRequest request)
        {
            var apiResponse = new BaseApiResponse();
            try
            {
                // The proxy URL is validated on every save, whether or not UseProxy is set.
                request.ProxyUrl = _helper.ValidateAddress(request.ProxyUrl);
                _writableProxySettings.Update(opt =>
                {
                    opt.UseProxy = request.UseProxy;
                    opt.ProxyUrl = request.ProxyUrl;
                    opt.UseCredentials = request.UseCredentials;
                    // Both credentials are encrypted before being stored; GetProxySettings later
                    // decrypts only the user name.
                    opt.UserName = _cryptoService.Encrypt(request.UserName);
                    opt.Password = _cryptoService.Encrypt(request.Password);
                });
                // Runs after Update so it receives the newly persisted values, read back through
                // Value.
                Common.Utils.ApplyProxySettings(_writableProxySettings.Value, _cryptoService);
            }
            catch (Exception e)
            {
                WriteErrorResponse<ConfigWorker>(apiResponse, e, $"ConfigWorker:SaveProxySettings error. request data: {request}", GetDisplayErrorMessage(e));
            }

            return apiResponse;
        }
    }
}
