/*
 * Sends the LDAP service's requests to the JALDEREN HTTP API and turns the JSON replies into typed
 * response objects. The public methods pick a request type and a payload, then call the generic
 * SendToJalderen. That method checks the approval flag, builds an HttpClient with a timeout and a
 * bearer token, retries on HttpRequestException, and retries once more with a fresh token after a
 * 401 when on-premises security is on. Cloud structure uploads take PostChunkToJalderenCloud
 * instead, which uses a token from the caller and returns 401 and 421 replies as error responses
 * rather than throwing. URLs are host, port and a path that AppConfig gives for each request type;
 * SaaS mode replaces them with the connector host or a server URL looked up in the cloud.
 */
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Utils = BravaTia.Ldap.Common.Utils;
using System.Net.Http.Headers;

namespace BravaTia.Ldap.Service.Workers
{
    /// <summary>
    /// Logger and AppConfig come from BaseWorker. Each call creates and disposes its own
    /// HttpClient, so the worker keeps no connection state between calls.
    /// </summary>
    public class JalderenApiWorker : BaseWorker, IJalderenApiWorker
    {
        /// <summary>
        /// Holds the stored LdapServiceConfig. The Config property reads it again on every access.
        /// </summary>
        private readonly ILdapServiceConfigFactory _ldapServiceConfig;
        /// <summary>
        /// Supplies SaaSCustomerName, which is used to fetch the cloud token and server URL and is
        /// named in cloud error messages.
        /// </summary>
        private readonly ILdapServiceRequestSettings _requestSettings;
        /// <summary>
        /// Gets access tokens from the security service and, in SaaS mode without the connector,
        /// the customer's server URL.
        /// </summary>
        private readonly IHttpApiWorker _httpApiWorker;
        public JalderenApiWorker(ILogger<JalderenApiWorker> logger,
            ILdapServiceAppConfig appConfig,
            ILdapServiceRequestSettings requestSettings,
            ILdapServiceConfigFactory ldapServiceConfig,
            IHttpApiWorker httpApiWorker)
            : base(logger, appConfig)
        {
            _ldapServiceConfig = ldapServiceConfig;
            _requestSettings = requestSettings;
            _httpApiWorker = httpApiWorker;
        }

        /// <summary>
        /// Expression-bodied, so it returns the factory's current Config each time instead of a
        /// copy taken at construction.
        /// </summary>
        private LdapServiceConfig Config => _ldapServiceConfig.Config;

        /// <summary>
        /// Gets Active Ldap users from the JALDEREN
        /// </summary>        
        /// <returns>List of active ldap users</returns>
        public async Task<List<string>> GetActiveObjectsAsync(JalderenActiveObjectsRequest request)
        {
            // The payload passed is null, so the GET goes to the active-users URL plus "/" with
            // nothing after it. This request type is not exempt from the approval check, so it
            // throws unless Config.LdapServiceApproved is true.
            var res = await SendToJalderen<JalderenActiveObjectsRequest, LdapActiveUsersResponse>(null, JalderenRequestType.ActiveObjectsRequest);
            return res.Users;
        }

        /// <summary>
        /// Sends result structure of an Ldap Sync operation to the JALDEREN
        /// </summary>        
        /// <returns>JALDEREN generic response</returns>
        public async Task<BaseResponse> SaveStructureResultAsync(StructureResultRequest request)
        {
            // A null request, or one with no Sync, is rejected before any HTTP work. The plain
            // Exception is not caught here.
            if (request?.Sync == null)
            {
                throw new Exception("SaveStructureResultAsync error: wrong StructureResultRequest");
            }

            // The whole request is serialized to JSON and POSTed. It fails unless the service is
            // approved.
            return await SendToJalderen<StructureResultRequest, BaseResponse>(request, JalderenRequestType.SaveStructureResult);
        }
        
        /// <summary>
        /// Test connection request to JALDEREN API
        /// </summary>
        /// <param name="jalderenUrl">JALDEREN url</param>
        /// <param name="guid">DR Guid</param>
        /// <returns></returns>
        public async Task<JalderenTestConnectionResponse> TestConnectionAsync(string jalderenUrl, string guid)
        {
            // Created before the try so the catch block has an object to fill. On failure the
            // caller gets a response with an error message and status 503 rather than an
            // exception.
            var response = new JalderenTestConnectionResponse();
            try
            {         
                Logger.LogInformation($"TestConnectionAsync to JALDEREN started, jalderenUrl = {jalderenUrl}, guid = {guid}");
                // The guid becomes the POST body, serialized as a JSON string, sent to jalderenUrl
                // itself. TestConnection skips the approval check. In SaaS mode SendToJalderen
                // replaces the URL passed in.
                response = await SendToJalderen<JalderenTestConnectionResponse>(guid, jalderenUrl, JalderenRequestType.TestConnection);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "TestConnectionAsync error");
                response.ErrorMessages.Add($"Test BravaTia connection error: {e.Message}");
                response.ErrorStatusCode = HttpStatusCode.ServiceUnavailable;
            }

            return response;
        }

        public async Task<BaseResponse> SaveStructureResultCloudAsync(StructureResultRequest request, string jalderenUrl, string accessToken)
        {
            if (request?.Sync == null)
            {
                throw new Exception("SaveStructureResultCloudAsync error: wrong StructureResultRequest");
            }
            // Unlike SaveStructureResultAsync, the URL and token are used exactly as given.
            // PostChunkToJalderenCloud checks approval itself.
            return await PostChunkToJalderenCloud(request, jalderenUrl, accessToken);
        }

        public async Task<GenericResponse> ApproveLdapService(LdapServiceApproveRequest request, LdapServiceConfig config = null)
        {
            // The config argument lets approval run against settings that are not stored yet.
            // JalderenApprove is exempt from the approval check, which would otherwise stop an
            // unapproved service from sending this request.
            var res = await SendToJalderen<LdapServiceApproveRequest, LdapApproveResponse>(request, JalderenRequestType.JalderenApprove, config);
            // Only the inner GenericResponse is handed back to the caller.
            return res.Response;
        }

        public async Task<DssChangedResponse> GetCurrentApprovedDssGuidFromJalderen(JalderenConnectionServiceConfigDto dto)
        {
            Logger.LogInformation("GetCurrentApprovedDssGuidFromJalderen started");
            var result = new DssChangedResponse();
            // SaaS mode makes no HTTP call and always reports the service as approved with the
            // same guid.
            if (AppConfig.SaasMode)
            {
                result = new DssChangedResponse
                {
                    Approved = true,
                    SameGuid = true
                };
                return result;
            }
            // The outer catch logs anything that escapes the inner handlers. In every path the
            // method returns result and does not throw.
            try
            {
                try
                {
                    var decodedHost = System.Net.WebUtility.UrlDecode(dto.JalderenServiceHost);
                    var jalderenUrl = $"{decodedHost}:{dto.JalderenServicePort}/{AppConfig.BravaTiaApiApprovedRequest}";
                    // An empty obj gives a GET to jalderenUrl + "/". This check uses its own limits: a
                    // 20 second timeout and a retry count of 1. It logs at warning level, since
                    // older servers may not offer this endpoint.
                    result = await SendToJalderen<DssChangedResponse>("", jalderenUrl, JalderenRequestType.GetApprovedDssInfo, 20, 1, "WARN");
                    
                }
                catch (System.Web.Http.HttpResponseException he)
                {
                    // The caller gets the unauthorized marker in Guid in place of a real guid. It
                    // has to compare against Utils.JalderenUnauthorizedResponse to detect this case.
                    Logger.LogError(he, "Got unauthorized response from JALDEREN while trying to check DSS guid and approved flag");
                    result = new DssChangedResponse
                    {
                        Guid = Utils.JalderenUnauthorizedResponse
                    };
                    return result;
                }
                catch (Exception e)
                {
                    // Other failures leave result as the default DssChangedResponse built above,
                    // so the caller sees its fields unset.
                    Logger.LogWarning(e, $"Warning while trying to access {AppConfig.BravaTiaApiApprovedRequest} in GetCurrentApprovedDssGuidFromJalderen");
                    //Server not ready to work with DS2.0, case backward compatibility when JALDEREN & DS have different versions
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error GetCurrentApprovedDssGuidFromJalderen");
            }

            return result;
        }

        //Used to communicate with dependency service like JALDEREN
        private async Task<T1> SendToJalderen<T, T1>(T obj, JalderenRequestType requestType, LdapServiceConfig config = null)
        {
            // An explicit config, as passed during approval, takes precedence over the stored one.
            // The approval check inside SendToJalderen still reads the stored Config.
            var cfg = config ?? Config;
            // A request type missing from GetJalderenApiPath gives a null path, and the URL then
            // ends in "/".
            var jalderenApiService = GetJalderenApiPath(requestType);
            var jalderenUrl = $"{cfg.JalderenServiceHost}:{cfg.JalderenServicePort}/{jalderenApiService}";
            if (!AppConfig.SaasMode && requestType == JalderenRequestType.JalderenApprove )
            {
                jalderenUrl = $"{cfg.JalderenServiceHost}:{cfg.JalderenServicePort}/{GetJalderenApiPath(requestType)}";
            }
            // obj becomes the body (POST) or the path suffix (GET), with the default timeout,
            // retry count and log level.
            return await SendToJalderen<T1>(obj, jalderenUrl, requestType);
        }

        private async Task<T> SendToJalderen<T>(
            object obj, 
            string jalderenUrl, 
            JalderenRequestType requestType,
            int? timeout = null,
            int? retry = null, 
            string logLevel = "ALL")
        {
            // Chooses GET or POST for the request type. The switch below handles only these two
            // methods.
            var requestMethod = GetRequestType(requestType);
            // This default instance is returned when the body is empty or contains "Healthy". T
            // needs a public parameterless constructor, or Activator throws here, outside the try,
            // without logging.
            var response = (T)Activator.CreateInstance(typeof(T));
            try
            {
                // Three request types are exempt from the approval check. The check reads the
                // stored Config even when the caller passed an explicit one.
                if (requestType != JalderenRequestType.JalderenApprove &&
                    requestType != JalderenRequestType.TestConnection &&
                    requestType != JalderenRequestType.GetApprovedDssInfo &&
                    !Config.LdapServiceApproved) 
                        throw new Exception("Ldap Service is not approved to work with BravaTia");
                
                // Serialized for every request but sent only by POST. A GET puts obj's string form
                // in the path instead.
                var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                HttpResponseMessage responseMessage = null;
                
                // One client per call, disposed when the method ends. The timeout comes from the
                // argument, or from AppConfig when it is null.
                using var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(timeout ?? AppConfig.JalderenApiRequestTimeoutSec)
                };
                if (AppConfig.SaasMode)
                {
                    // In SaaS mode the token and, without the connector, the server URL are
                    // fetched again on every call.
                    var cloudCustomerName = _requestSettings.SaaSCustomerName;
                    var accessToken = await _httpApiWorker.GetTokenFromSecurityService(cloudCustomerName);
                    if (AppConfig.UseDsConnector)
                    {
                        // With the connector, the URL is the configured host plus the path, with
                        // no port. The jalderenUrl passed in is replaced.
                        jalderenUrl = Config.JalderenServiceHost + "/" + GetJalderenApiPath(requestType);
                    }
                    else
                    {
                        var serverUrl = await _httpApiWorker.GetServerUrlFromCloudAsync(accessToken, AppConfig.SaasApiUrl + AppConfig.GetServerUrlFromCloudPath, cloudCustomerName);
                        // An empty server URL stops the request. The exception is logged again by
                        // the catch below and rethrown.
                        if (serverUrl.IsNullOrEmpty())
                        {
                            var error = $"Unable to get target BravaTia server url for customer {cloudCustomerName}. Request will not be proceed";
                            Logger.LogError(error);
                            throw new Exception(error);
                        }
                        jalderenUrl = serverUrl + "/" + GetJalderenApiPath(requestType);
                    }
                    // In SaaS mode every request carries the bearer token fetched above.
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
                }
                else
                {
                    // On-premises, the cached token is added only when cached security properties
                    // exist, UseSecurity is true and the token is non-empty. Otherwise the request
                    // goes out with no Authorization header.
                    var securityProps = (SecurityUrlResponse)CacheHelper.GetObjectFromCache(CacheHelper.DssSecurityPropertiesKey);
                    if (securityProps != null && securityProps.UseSecurity == true)
                    {
                        //Trying to get auth token from cache
                        var tokenFromCache = (string)CacheHelper.GetObjectFromCache(CacheHelper.DssAuthTokenKey);
                        if (!tokenFromCache.IsNullOrEmpty())
                        {
                            client.DefaultRequestHeaders.Add("Authorization","Bearer " +  tokenFromCache);
                        }
                    }   
                }

                // A zero pause means retries happen right away.
                var pauseBetweenFailures = TimeSpan.FromSeconds(0);
                // Only HttpRequestException triggers a retry. Other exceptions, such as the
                // TaskCanceledException HttpClient raises on timeout, go straight to the catch.
                await RetryHelper.RetryOnExceptionAsync<HttpRequestException>(
                    retry ?? AppConfig.JalderenApiRequestRetryTimes, pauseBetweenFailures,
                    async () =>
                    {
                        switch (requestMethod)
                        {
                            case RequestType.GET:
                                // The GET path is the URL plus "/" plus obj's string form, e.g.
                                // obj "" gives a trailing slash and obj "abc" gives ".../abc".
                                responseMessage = await client.GetAsync(jalderenUrl + "/" + obj);
                                break;
                            case RequestType.POST:
                                // The same StringContent is used for every attempt.
                                responseMessage = await client.PostAsync(jalderenUrl, content);
                                break;
                        }
                    });
                
                // if the request is unauthorized, clients need to get a new access token
                // his is automatically handled within DSS service, which can refresh the token online without downtime
                if (!AppConfig.SaasMode)
                {
                    // The cache is read again so the decision uses the current security setting. A
                    // 401 then gets one token refresh and a second round of retries.
                    var securityProps = (SecurityUrlResponse)CacheHelper.GetObjectFromCache(CacheHelper.DssSecurityPropertiesKey);
                    if (securityProps != null && securityProps.UseSecurity &&
                        responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The on-premises token fetch passes an empty customer name.
                        var token = await _httpApiWorker.GetTokenFromSecurityService("");

                        const string Authorization = "Authorization";
                        // Authorization holds a single value and adding a second one throws, so
                        // any existing header is removed first.
                        if (client.DefaultRequestHeaders.Contains(Authorization))
                            client.DefaultRequestHeaders.Remove(Authorization);
                        client.DefaultRequestHeaders.Add(Authorization, "Bearer " + token);
                        
                        await RetryHelper.RetryOnExceptionAsync<HttpRequestException>(
                            retry ?? AppConfig.JalderenApiRequestRetryTimes, pauseBetweenFailures,
                            async () =>
                            {
                                switch (requestMethod)
                                {
                                    case RequestType.GET:
                                        responseMessage = await client.GetAsync(jalderenUrl + "/" + obj);
                                        break;
                                    case RequestType.POST:
                                        responseMessage = await client.PostAsync(jalderenUrl, content);
                                        break;
                                }
                            });
                    }
                }

                // This check also covers the reply from the second round. A 401 that survives the
                // refresh becomes HttpResponseException; any other failing status becomes a plain
                // Exception carrying the status and reason.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var all = $"Got unauthorized response from JALDEREN. Response status : {responseMessage.StatusCode}, Response message : {responseMessage.ReasonPhrase}";
                        Logger.LogError(all);
                        throw new System.Web.Http.HttpResponseException(HttpStatusCode.Unauthorized);
                    }
                    var error =
                            $"Got Error from BravaTia server while trying to Post Request, response status: {responseMessage.StatusCode}, response message: {responseMessage.ReasonPhrase}";
                    Logger.LogError(error);
                    throw new Exception(error);
                }
                
                // responseMessage was already dereferenced above, so only a null Content skips
                // parsing here.
                if (responseMessage?.Content != null)
                {
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    // The same logLevel is passed on so parse errors are logged at the same level
                    // as send errors.
                    response = GetResponseFromJalderen<T>(responseContent, logLevel);
                }
            }
            catch (System.Web.Http.HttpResponseException)
            {
                // Every HttpResponseException is rethrown as a 401, whatever status it carried.
                // GetCurrentApprovedDssGuidFromJalderen relies on this exception type to tell an
                // unauthorized reply apart from other failures.
                throw new System.Web.Http.HttpResponseException(HttpStatusCode.Unauthorized);
            }
            catch (Exception e)
            {
                // "WARN" logs at warning level and any other value logs at error level. The
                // exception is rethrown either way.
                if (logLevel == "WARN")
                    Logger.LogWarning(e, $"Warning PostToJalderen. strJson={obj}");
                else
                    Logger.LogError(e, $"Error PostToJalderen. strJson={obj}");

                throw;
            }

            return response;
        }
        
        /// <summary>
        /// Used to communicate with JALDEREN API in cloud mode
        /// </summary>
        private async Task<BaseResponse> PostChunkToJalderenCloud<T>(
            T obj, 
            string jalderenUrl, 
            string accessToken, 
            int? timeout = null,
            int? retry = null, 
            string logLevel = "ALL")
        {
            // Returned unchanged when the reply has no content.
            var response = new BaseResponse();
            try
            {
                // Approval is checked against the stored Config. Unlike SendToJalderen, no request
                // type is exempt.
                if (!Config.LdapServiceApproved)
                    throw new Exception("Ldap Service is not approved to work with BravaTia");

                var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
                HttpResponseMessage responseMessage = null;

                using var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(timeout ?? AppConfig.JalderenApiRequestTimeoutSec)
                };
                // The token is attached only in SaaS mode. Otherwise the POST goes out with no
                // Authorization header.
                if (AppConfig.SaasMode)
                {
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
                }

                var pauseBetweenFailures = TimeSpan.FromSeconds(0);
                // A single POST to the given URL, retried right away on HttpRequestException up to
                // the configured count.
                await RetryHelper.RetryOnExceptionAsync<HttpRequestException>(
                    retry ?? AppConfig.JalderenApiRequestRetryTimes, pauseBetweenFailures,
                    async () =>
                    {
                        responseMessage = await client.PostAsync(jalderenUrl, content);
                    });
                
                // 401 and 421 come back as a BaseResponse with HasError set and the status copied.
                // Other failing statuses go on to body parsing like a success.
                if (responseMessage.StatusCode == HttpStatusCode.Unauthorized ||
                    responseMessage.StatusCode == HttpStatusCode.MisdirectedRequest)
                {
                    var error = $"Got error while sending chunk to JALDEREN in cloud mode (cloudCustomerName = {_requestSettings.SaaSCustomerName}), " +
                                $"response status: {responseMessage.StatusCode}, response message: {responseMessage.ReasonPhrase}";
                    Logger.LogError(error);
                    return new BaseResponse
                    {
                        StatusCode = responseMessage.StatusCode,
                        HasError = true,
                        ErrorMessage = error
                    };
                }

                if (responseMessage?.Content != null)
                {
                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    response = GetResponseFromJalderen<BaseResponse>(responseContent, logLevel);
                }
            }
            catch (Exception e)
            {
                if (logLevel == "WARN")
                    Logger.LogWarning(e, $"Warning PostToJalderen. strX={obj}");
                else
                    Logger.LogError(e, $"Error PostToJalderen. str={obj}");

                // Parse and send errors are logged here and then rethrown to the caller.
                throw;
            }

            return response;
        }
        
        /// <summary>
        /// Types not listed fall back to GET through the initial value.
        /// </summary>
        private RequestType GetRequestType(JalderenRequestType requestType)
        {
            var res = RequestType.GET;
            switch (requestType)
            {
                case JalderenRequestType.ActiveObjectsRequest:
                case JalderenRequestType.GetApprovedDssInfo:
                    res = RequestType.GET;
                    break;
                case JalderenRequestType.SaveStructureResult:
                case JalderenRequestType.JalderenApprove:
                case JalderenRequestType.TestConnection:
                    res = RequestType.POST;
                    break;
                case JalderenRequestType.SaveLdapStructure:
                    res = RequestType.POST;
                    break;
                case JalderenRequestType.JobStatus:
                    res = RequestType.GET;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Turns a reply body into T. Empty and health-check bodies give a new default instance.
        /// </summary>
        private T GetResponseFromJalderen<T>(string responseContent, string logLevel = "ALL")
        {
            var response = (T) Activator.CreateInstance(typeof(T));
            
            try
            {
                // Any body containing "Healthy", even inside JSON, skips parsing and returns the
                // default instance.
                if (responseContent.Contains("Healthy") || responseContent == "")
                    return response;

                // A body of the literal JSON null gives null for a reference type, so callers can
                // get null back.
                if (!string.IsNullOrEmpty(responseContent))
                    response = JsonConvert.DeserializeObject<T>(responseContent);
            }
            catch (Exception e)
            {
                if (logLevel == "WARN")
                    Logger.LogWarning(e, $"Warning GetResponseFromJalderen. responseContent={responseContent}");
                else
                    Logger.LogError(e, $"Error GetResponseFromJalderen. responseContent={responseContent}");

                // Deserialization errors are logged with the raw body and rethrown.
                throw;
            }

            return response;
        }

        /// <summary>
        /// Maps each request type to its relative path in AppConfig. Types not listed give null.
        /// </summary>
        private string GetJalderenApiPath(JalderenRequestType requestType)
        {
            string path = null;
            switch (requestType)
            {
                case JalderenRequestType.ActiveObjectsRequest:
                    path = AppConfig.BravaTiaApiActiveUsers;
                    break;
                case JalderenRequestType.SaveStructureResult:
                    path = AppConfig.BravaTiaApiSaveStructureResult;
                    break;
                case JalderenRequestType.SaveLdapStructure:
                    path = AppConfig.BravaTiaApiSaveLdap;
                    break;
                case JalderenRequestType.JobStatus:
                    path = AppConfig.BravaTiaApiJobStatus;
                    break;
                case JalderenRequestType.JalderenApprove:
                    path = AppConfig.BravaTiaApiRequestApprove;
                    break;
                case JalderenRequestType.TestConnection:
                    path = AppConfig.BravaTiaApiTestConnection;
                    break;
                case JalderenRequestType.GetApprovedDssInfo:
                    path = AppConfig.BravaTiaApiApprovedRequest;
                    break;
            }

            return path;
        }

    }
}
