/*
 * Wraps the HTTP calls this service makes to a token service, a cloud API and user-group
 * endpoints, turning every non-success response into a logged error and an empty or flagged result
 * instead of an exception. Tokens come from a client-credentials POST whose settings must already
 * be in the cache under CacheHelper.DssAuthSettings. The customer, master-id and patch calls first
 * read a shared token cached under AccessTokenForCloud and fetch a new one when it is missing or
 * empty. They send the request through GetHttpResponse or PatchHttpObject and, on a 401, fetch a
 * fresh token and retry exactly once. Per-customer tokens are requested with a customer id and are
 * never cached.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.Auth;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
    public class HttpApiWorker : BaseWorker, IHttpApiWorker
    {
        /// <summary>
        /// Used both as the Accept header value and as the content type of PATCH bodies.
        /// </summary>
        private const string MediaType = "application/json";
        /// <summary>
        /// Cache key for the shared cloud token; written only when SaasMode is true, and read by
        /// the cloud customer, master-id and patch calls.
        /// </summary>
        private const string AccessTokenForCloud = "AccessTokenForCloud";
        /// <summary>
        /// OAuth grant type sent as the "grant_type" form field, so the service authenticates with
        /// client id and secret only.
        /// </summary>
        private const string AuthGrantType = "client_credentials";
        /// <summary>
        /// Seconds, so token requests wait up to six minutes; the other requests use
        /// AppConfig.HttpTimeoutSec instead.
        /// </summary>
        private const int AuthRequestTimeout = 360;

        /// <summary>
        /// BaseWorker supplies the Logger and AppConfig members used throughout.
        /// </summary>
        public HttpApiWorker(ILogger<HttpApiWorker> logger, ILdapServiceAppConfig appConfig) : base(logger, appConfig)
        {
        }

        /// <summary>
        /// Returns the raw token response without checking its status, so the caller decides how to
        /// handle failures. It throws only when the auth settings are absent from the cache or the
        /// request itself fails.
        /// </summary>
        private async Task<HttpResponseMessage> GetSecurityServiceTokenResponse(string saasCustomerName = "")
        {
            using var authorizationClient = new HttpClient();
            authorizationClient.DefaultRequestHeaders.Accept.Clear();
            authorizationClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(MediaType));
            authorizationClient.Timeout = TimeSpan.FromSeconds(AuthRequestTimeout); //httpClient Timeout

            //token client settings
            var authSettings = (AuthSettings)CacheHelper.GetObjectFromCache(CacheHelper.DssAuthSettings);
            // Without cached settings there is no endpoint or credential to use, so this fails
            // loudly rather than posting an empty request.
            if(authSettings == null)
            {
                throw new Exception("Couldn't retrieve auth settings from cache, cannot get security service token");
            }
            // Plain concatenation: the separator between Authority and TokenEndpoint must already
            // be part of one of the two values.
            string requestUri = authSettings.Authority + authSettings.TokenEndpoint;

            //customer name is given only in cloud
            if (!string.IsNullOrEmpty(saasCustomerName))
            {
                // Inserted unescaped; for example, customer "c1" appends "?customerId=c1" to the
                // token endpoint.
                requestUri += $"?customerId={saasCustomerName}";
            }

            var grantType = AuthGrantType;
            var scope = authSettings.ClientScope;
            var clientId = authSettings.ClientId;
            var clientSecret = authSettings.ClientSecret;

            // FormUrlEncodedContent sends these four fields as an
            // application/x-www-form-urlencoded body, as the client-credentials flow expects.
            Dictionary<string, string> obj = new Dictionary<string, string>
               {
                   { "grant_type", grantType },
                   { "client_id", clientId },
                   { "client_secret", clientSecret },
                   { "scope", scope }
               };

            // PostAsync does not throw on 4xx or 5xx codes; it throws only on transport failure or
            // when the timeout is reached.
            var response = await authorizationClient.PostAsync(requestUri, new FormUrlEncodedContent(obj));

            return response;
        }

        //API For DSS on cloud - accepts saasCustomerName, fetches token and saves it in cache in low priority
        public async Task<string> GetTokenFromSecurityService(string saasCustomerName = "")
        {
            // Used only to label the log messages.
            var mode = AppConfig.SaasMode ? "cloud" : "on-Premise";
            var resultToken = await GetSecurityServiceTokenResponse(saasCustomerName);

            string dssToken;

            if (resultToken.IsSuccessStatusCode)
            {
                var resultString = await resultToken.Content.ReadAsStringAsync();
                // The token JSON is mapped onto SecurityServiceToken, and only its AccessToken is
                // kept.
                var securityServiceToken = JsonConvert.DeserializeObject<SecurityServiceToken>(resultString);
                dssToken = securityServiceToken.AccessToken;

                //if no saasCustomerName was sent - save token in cache
                if (string.IsNullOrEmpty(saasCustomerName))
                {
                    // Only the shared token is cached, under a key that depends on SaasMode; a
                    // token fetched for a given customer is returned to the caller only.
                    CacheHelper.SaveObjectToCache(AppConfig.SaasMode ? AccessTokenForCloud : CacheHelper.DssAuthTokenKey, dssToken);
                }

                Logger.LogInformation($"Got access token for {mode} from security service");
            }
            else
            {
                var resultError = await resultToken.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get access token from security service (mode = {mode}, saasCustomerName = {saasCustomerName}), response status code: {resultToken.StatusCode}, error message: {resultError}");

                // On failure an empty string is returned, and callers still send it as the bearer
                // value.
                dssToken = "";
            }

            return dssToken;
        }

        /// <summary>
        /// Reports failure through IsError rather than by throwing, so callers can tell an error
        /// apart from an empty customer list.
        /// </summary>
        public async Task<CustomersResponseInfo> GetCloudCustomerNamesAsync()
        {
            var cloudAccounts = new List<CloudAccount>();
            bool isError;

            // Reuses the shared cloud token when one is cached and avoids a token round trip on
            // each call.
            var dssToken = (string)CacheHelper.GetObjectFromCache(AccessTokenForCloud);
            if (dssToken.IsNullOrEmpty())
            {
                // Called without a customer name, so in SaaS mode the new token is also stored for
                // later calls.
                dssToken = await GetTokenFromSecurityService();
            }

            // Base URL and path are joined as-is, so any separator must come from configuration.
            var urlString = $"{AppConfig.SaasApiUrl}{AppConfig.GetCloudCustomersPath}";

            HttpResponseMessage resultTenant = await GetHttpResponse(dssToken, urlString);

            //if auth problem - try again with new token
            if (resultTenant.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A cached token may have expired. Only one refresh is tried, and a second 401
                // falls through to the error branch.
                dssToken = await GetTokenFromSecurityService();

                resultTenant = await GetHttpResponse(dssToken, urlString);
            }

            if (resultTenant.IsSuccessStatusCode)
            {
                var resultString = await resultTenant.Content.ReadAsStringAsync();
                var apiCloudAccounts = JsonConvert.DeserializeObject<CloudAccounts>(resultString);
                // The list comes from the Customers property of the response wrapper.
                cloudAccounts = apiCloudAccounts.Customers;

                isError = false;
            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get customers list from cloud, response status code: {resultTenant.StatusCode}, error message: {resultError}");
                // A fresh empty list on failure means callers never get a partially filled result.
                cloudAccounts = new List<CloudAccount>();
                isError = true;
            }

            return new CustomersResponseInfo { CloudAccounts = cloudAccounts, IsError = isError };
        }

        /// <summary>
        /// Follows the same cache, retry-on-401 and IsError pattern as GetCloudCustomerNamesAsync.
        /// </summary>
        public async Task<MasterIdResponse> GetCloudMasterIdsByProductAsync(int productId)
        {
            var masterIds = new List<string>();
            bool isError;

            var dssToken = (string)CacheHelper.GetObjectFromCache(AccessTokenForCloud);
            if (dssToken.IsNullOrEmpty())
            {
                dssToken = await GetTokenFromSecurityService();
            }
            // The product id is appended directly; for example, a path ending in "/" with
            // productId 5 ends the URL with "/5".
            var urlString = $"{AppConfig.SaasApiUrl}{AppConfig.GetCloudMasterIdsPath}{productId}";

            HttpResponseMessage resultTenant = await GetHttpResponse(dssToken, urlString);

            //if auth problem - try again with new token
            if (resultTenant.StatusCode == HttpStatusCode.Unauthorized)
            {
                dssToken = await GetTokenFromSecurityService();

                resultTenant = await GetHttpResponse(dssToken, urlString);
            }

            if (resultTenant.IsSuccessStatusCode)
            {
                var resultString = await resultTenant.Content.ReadAsStringAsync();
                // The body is expected to be a JSON array of strings.
                masterIds = JsonConvert.DeserializeObject<List<string>>(resultString);

                isError = false;
            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get master id list from cloud, response status code: {resultTenant.StatusCode}, error message: {resultError}");
                masterIds = new List<string>();
                isError = true;
            }

            return new MasterIdResponse { MasterIds = masterIds, IsError = isError };
        }

        /// <summary>
        /// Uses a token scoped to masterId that is never cached, and does not retry on a 401,
        /// because each call already fetches a new token.
        /// </summary>
        public async Task<ActiveProductsResponse> GetCloudActivatedProductsByMasterIdAsync(string masterId)
        {
            var activatedProducts = new List<ActiveProduct>();
            bool isError;

            // masterId is passed as the customer id of the token request.
            var dssToken = await GetTokenFromSecurityService(masterId);
            var urlString = AppConfig.SaasApiUrl + AppConfig.GetCloudActiveProductsPath;

            HttpResponseMessage resultTenant = await GetHttpResponse(dssToken, urlString);

            if (resultTenant.IsSuccessStatusCode)
            {
                var resultString = await resultTenant.Content.ReadAsStringAsync();
                activatedProducts = JsonConvert.DeserializeObject<List<ActiveProduct>>(resultString);

                isError = false;
            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get active products list from cloud for master id {masterId}, response status code: {resultTenant.StatusCode}, error message: {resultError}");
                activatedProducts = new List<ActiveProduct>();
                isError = true;
            }

            return new ActiveProductsResponse { ActiveProducts = activatedProducts, IsError = isError };
        }

        /// <summary>
        /// Returns true only for a success status after at most one token refresh; the error body
        /// is logged but not returned.
        /// </summary>
        public async Task<bool> PatchCloudAccountAsync(CloudAccount cloudAccount)
        {
            bool success;

            var dssToken = (string)CacheHelper.GetObjectFromCache(AccessTokenForCloud);
            if (dssToken.IsNullOrEmpty())
            {
                dssToken = await GetTokenFromSecurityService();
            }
            var urlString = $"{AppConfig.SaasApiUrl}{AppConfig.PatchCloudAccountPath}";

            // The account is sent as a JSON PATCH body built by PatchHttpObject.
            HttpResponseMessage resultTenant = await PatchHttpObject(dssToken, urlString, cloudAccount);

            //if auth problem - try again with new token
            if (resultTenant.StatusCode == HttpStatusCode.Unauthorized)
            {
                dssToken = await GetTokenFromSecurityService();

                // Resends the same account with the refreshed token.
                resultTenant = await PatchHttpObject(dssToken, urlString, cloudAccount);
            }

            if (resultTenant.IsSuccessStatusCode)
            {
                success = true;
            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to patch cloud account, response status code: {resultTenant.StatusCode}, error message: {resultError}");
                
                success = false;
            }

            return success;
        }

        /// <summary>
        /// The caller supplies both the token and the URL; no cache lookup or retry is done here.
        /// </summary>
        public async Task<string> GetServerUrlFromCloudAsync(string accessToken, string urlString, string saasCustomerName)
        {
            HttpResponseMessage resultTenant = await GetHttpResponse(accessToken, urlString);

            string cloudBravatiaServerUrl;

            if (resultTenant.IsSuccessStatusCode)
            {
                var resultString = await resultTenant.Content.ReadAsStringAsync();
                // The body must be a JSON string literal; for example, a body of "\"x\"" yields x.
                var serverUrl = JsonConvert.DeserializeObject<string>(resultString);

                cloudBravatiaServerUrl = serverUrl;
            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get BravaTia server url from cloud (saasCustomerName = {saasCustomerName}), response status code: {resultTenant.StatusCode}, error message: {resultError}");
                // An empty string signals failure to the caller.
                cloudBravatiaServerUrl = "";
            }

            return cloudBravatiaServerUrl;
        }

        /// <summary>
        /// Sends an empty bearer value, so the header reads "Bearer " with no token.
        /// </summary>
        public async Task<SecurityUrlResponse> GetSecurityPropertiesAsync(string urlString)
        {
            var securityUrlResponse = new SecurityUrlResponse();
            HttpResponseMessage resultTenant = await GetHttpResponse("", urlString);
            if (resultTenant.IsSuccessStatusCode)
            {
                var resultString = await resultTenant.Content.ReadAsStringAsync();
                securityUrlResponse = JsonConvert.DeserializeObject<SecurityUrlResponse>(resultString);

            }
            else
            {
                var resultError = await resultTenant.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get Security url from server, response status code: {resultTenant.StatusCode}, error message: {resultError}");
            }

            // On failure the returned object is the default-constructed one created at the start.
            return securityUrlResponse;
        }

        /// <summary>
        /// Returns an empty list when the request fails, so callers cannot tell a failure apart
        /// from having no users.
        /// </summary>
        public async Task<List<string>> GetActiveUsersUgs(string urlString)
        {
         
            HttpResponseMessage responseUsers = await GetHttpResponse("", urlString);
            var usernames = new List<string>();
            if (responseUsers.IsSuccessStatusCode)
            {
                var resultString = await responseUsers.Content.ReadAsStringAsync();
                // Expects a JSON array of user names.
                usernames = JsonConvert.DeserializeObject<List<string>>(resultString);
            }
            else
            {
                var resultError = await responseUsers.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying to get users from UGS, response status code: {responseUsers.StatusCode}, error message: {resultError}");
            }

            return usernames;
        }

        /// <summary>
        /// Connectivity counts as any success status code of an unauthenticated GET; transport
        /// errors and timeouts still throw.
        /// </summary>
        public async Task<bool> CheckConnectivityUgs(string urlString)
        {
            HttpResponseMessage responseConnectivity = await GetHttpResponse("", urlString);

            if (!responseConnectivity.IsSuccessStatusCode)
            {
                var resultError = await responseConnectivity.Content.ReadAsStringAsync();
                Logger.LogError($"Got error while trying check connectivity to UGS, response status code: {responseConnectivity.StatusCode}, error message: {resultError}");
            }

            return responseConnectivity.IsSuccessStatusCode;
        }

        /// <summary>
        /// Builds a fresh client per call and disposes it when the request finishes, so no headers
        /// carry over between calls.
        /// </summary>
        private async Task<HttpResponseMessage> GetHttpResponse(string accessToken, string urlString)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Clear();
            // Added as a raw header so that an empty token still produces a request.
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(MediaType));
            // The configured seconds value is cast to long before TimeSpan.FromSeconds.
            client.Timeout = TimeSpan.FromSeconds((long)AppConfig.HttpTimeoutSec);//httpClient Timeout
            // Throws UriFormatException when urlString is not an absolute, well-formed URI.
            Uri uri = new Uri(urlString);
            return await client.GetAsync(uri);
        }

        /// <summary>
        /// Uses the same per-call client and headers as GetHttpResponse, but sends a PATCH with a
        /// JSON body.
        /// </summary>
        private async Task<HttpResponseMessage> PatchHttpObject(string accessToken, string urlString, object obj)
        {
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(MediaType));
            client.Timeout = TimeSpan.FromSeconds((long)AppConfig.HttpTimeoutSec);//httpClient Timeout

            Uri uri = new Uri(urlString);

            // Serialized with Newtonsoft defaults, so property names go out exactly as they are
            // declared.
            var jsonObject = JsonConvert.SerializeObject(obj);
            HttpContent content = new StringContent(jsonObject, Encoding.UTF8, MediaType);

            // Like GetAsync, PatchAsync does not throw on error status codes, which lets callers
            // check for a 401 and retry.
            var result = await client.PatchAsync(uri, content);

            return result;
        }
    }
}
