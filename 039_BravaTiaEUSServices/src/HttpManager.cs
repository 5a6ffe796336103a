/*
 * Sends requests to the server and turns every outcome into a ServiceResult. Each public method
 * follows one path: create a new named client with the configured timeout, add a bearer token when
 * security is on, resolve the base path through GetServerPath, send, and on 401, 403 or 421 retry
 * exactly once with another new client and a forcibly refreshed token. Any other failing status
 * returns a fail result at once, and any exception becomes a 500 fail result. The HttpClient
 * property is shared state that every call overwrites, and the token helper writes into whichever
 * client it holds.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Http;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;

namespace BravaTia.EUS.Services
{
    public sealed class HttpManager : IHttpManager
    {
        /// <summary>
        /// Replaced at the start of every request and again before each retry; the token helper
        /// reads this property, so it must be assigned before that helper is called.
        /// </summary>
        private HttpClient HttpClient { get; set; }
        /// <summary>
        /// Turns the string bodies of PostAsync and PutJsonAsync into UTF-8 bytes.
        /// </summary>
        private readonly UTF8Encoding Encoding = new UTF8Encoding();
        private ILogger Logger { get; }
        private IConfig Config { get; }
        private IAuthenticationProvider AuthenticationProvider { get; }
        private readonly IHttpClientFactory HttpClientFactory;

        /// <summary>
        /// Only the logger is null-checked; config is read right away below, and the authentication
        /// provider is used here only when not in cloud mode with security on.
        /// </summary>
        public HttpManager(IConfig config, ILogger logger, IHttpClientFactory httpClientFactory, IAuthenticationProvider authenticationProvider)
        {
            HttpClientFactory = httpClientFactory;
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            Config = config;
            AuthenticationProvider = authenticationProvider;

            // The constructor blocks until this first token request completes; the returned token
            // is not kept here, and later requests ask the provider again.
            if (!Config.IsCloudMode && Config.UseSecurity)
                AuthenticationProvider.GetAccessToken().Wait();
        }

        /// <summary>
        /// Post a message to Easy Admin API
        /// </summary>
        /// <param name="message"></param>
        /// <returns>body string of API response</returns>
        public async Task<ServiceResult<string>> PostAsync(string message)
        {
            Logger.Debug(FunctionalPart.Diagnostics, "SENDING", message);

            // The whole message is URL-encoded as one string, so characters such as = and & inside
            // it are escaped too, while the Content-Type set below declares form encoding.
            var str = HttpUtility.UrlEncode(message);
            var byteData = Encoding.GetBytes(str);
            var byteContent = new ByteArrayContent(byteData);
            byteContent.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

            try
            {
                // A new client per call means an Authorization header added by an earlier call is
                // not carried into this request.
                HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);

                if (Config.UseSecurity)
                    await AppendAccessTokenToHeadersAsync();

                // PostAsync always asks for the legacy form of the path, so a configured base
                // ending in /api/v1/ is cut back to its root before api/easyadminapi/postmessage
                // is appended.
                var serverPath = await GetServerPath(true).ConfigureAwait(false);
                Logger.Debug(FunctionalPart.Diagnostics, "SENDING: " + message, serverPath + "api/easyadminapi/postmessage");
                var response = await HttpClient.PostAsync(serverPath + "api/easyadminapi/postmessage", byteContent);

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Warning(FunctionalPart.Diagnostics, "Failed sending", serverPath + "api/easyadminapi/postmessage", response.StatusCode);

                    // Only these three statuses are treated as possibly token-related and earn one
                    // retry; any other failure, such as 404 or 500, returns immediately.
                    if (response.StatusCode == HttpStatusCode.Forbidden ||
                        response.StatusCode == HttpStatusCode.Unauthorized || // access token error
                        response.StatusCode == HttpStatusCode.MisdirectedRequest)
                    {
                        // The retry needs a new client because TryAddWithoutValidation appends to
                        // DefaultRequestHeaders rather than replacing, so the old client would
                        // send the rejected token next to the new one.
                        HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);

                        // The body is rebuilt from the same bytes, so the retry sends a fresh
                        // content object rather than the one already sent.
                        byteContent = new ByteArrayContent(byteData);
                        byteContent.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");

                        // forceRefreshToken asks the provider for a new token instead of the one
                        // just rejected.
                        await AppendAccessTokenToHeadersAsync(forceRefreshToken: true);
                        // The path is resolved again, so in cloud mode the retry goes to whatever
                        // server URL the provider returns now.
                        serverPath = await GetServerPath(true).ConfigureAwait(false);
                        response = await HttpClient.PostAsync(serverPath + "api/easyadminapi/postmessage", byteContent);

                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Error(FunctionalPart.Diagnostics, $"Message sent to the server permanently failed. Status Code: {response.StatusCode}",
                                serverPath + "api/easyadminapi/postmessage");
                            // PostAsync reports every HTTP failure as 500, whereas the JSON
                            // methods pass the server's status code through.
                            return ServiceResult<string>.Create().FailResult("Request to Server permanently failed: " + response.ReasonPhrase, HttpStatusCode.InternalServerError);
                        }
                    }
                    else
                    {
                        Logger.Warning(FunctionalPart.Diagnostics, $"Message sent to the server was not successful. Status Code: {response.StatusCode}");
                        return ServiceResult<string>.Create().FailResult("Request to Server failed: " + response.ReasonPhrase, HttpStatusCode.InternalServerError);
                    }
                }

                // Reached after a first-try success or a successful retry; the raw body text is
                // returned with status OK.
                var result = await response.Content.ReadAsStringAsync();
                return ServiceResult<string>.Create().SuccessResult(result, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                // Network errors, timeouts and any exception thrown while creating the client land
                // here and become a 500 fail result carrying the exception message.
                Logger.Error(e, FunctionalPart.Diagnostics, "Error sending request to the server", "api/easyadminapi/postmessage");
                return ServiceResult<string>.Create().FailResult("Request to Server permanently failed: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Post JSON to BravaTia Server
        /// </summary>
        /// <typeparam name="T1">Expected type to be returned from Server</typeparam>
        /// <typeparam name="T2">JSON Type to be sent to Server</typeparam>
        /// <param name="actionMethod"></param>
        /// <param name="classObject"></param>
        /// <param name="useLegacyApiUrl">Use api/action url due to, APIs that are not exposed (/legacy), in containerized scenarios.</param>
        /// <returns></returns>
        public async Task<ServiceResult<T1>> PostJsonAsync<T1, T2>(string actionMethod, T2 classObject, bool useLegacyApiUrl = false, bool useApiKey = false) where T1 : class
        {
            try
            {
                HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);

                if (Config.UseSecurity)
                    await AppendAccessTokenToHeadersAsync();
                // The ApiKey header is added only when asked for and AuthToken is non-empty; it is
                // sent alongside any bearer token.
                if (useApiKey && !string.IsNullOrEmpty(Config.AuthToken))
                    HttpClient.DefaultRequestHeaders.TryAddWithoutValidation("ApiKey", Config.AuthToken);

                // useLegacyApiUrl chooses between the versioned path and the root; GetServerPath
                // shows the exact rewrite.
                var serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                // The object is serialized with Json.NET only for this debug log; PostAsJsonAsync
                // serializes it again for the body.
                Logger.Debug(FunctionalPart.Diagnostics, "SENDING: " + JsonConvert.SerializeObject(classObject), serverPath + actionMethod);
                var response = await HttpClient.PostAsJsonAsync(serverPath + actionMethod, classObject);

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Warning(FunctionalPart.Diagnostics, "Failed request", serverPath + actionMethod, response.StatusCode);

                    if (response.StatusCode == HttpStatusCode.Forbidden ||
                        response.StatusCode == HttpStatusCode.Unauthorized || // access token error
                        response.StatusCode == HttpStatusCode.MisdirectedRequest)
                    {
                        // The retry client receives only the refreshed bearer token; the ApiKey
                        // header from the first attempt is not added again.
                        HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);
                        await AppendAccessTokenToHeadersAsync(forceRefreshToken: true);
                        serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                        response = await HttpClient.PostAsJsonAsync(serverPath + actionMethod, classObject);

                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Error(FunctionalPart.Diagnostics, $"Message sent to the server permanently failed. Status Code: {response.StatusCode}", serverPath + actionMethod);
                            // The server's own status code, for example 401 after a failed retry,
                            // is passed through in the fail result.
                            return ServiceResult<T1>.Create().FailResult("Request to Server permanently failed: " + response.ReasonPhrase, response.StatusCode);
                        }
                    }
                    else
                    {
                        Logger.Warning(FunctionalPart.Diagnostics, $"Message sent to the server was not successful. Status Code: {response.StatusCode}");
                        return ServiceResult<T1>.Create().FailResult("Request to Server failed: " + response.ReasonPhrase, response.StatusCode);
                    }
                }

                // ReadAsAsync deserializes the body into T1; any exception thrown while reading is
                // reported by the catch block as a 500.
                var result = await response.Content.ReadAsAsync<T1>();
                return ServiceResult<T1>.Create().SuccessResult(result, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Logger.Error(e, FunctionalPart.Diagnostics, "Error sending request to the Server", actionMethod);
                return ServiceResult<T1>.Create().FailResult("Request to Server permanently failed: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Get JSON from BravaTia Server
        /// </summary>
        /// <typeparam name="T">Expected type to be returned from Server</typeparam>
        /// <param name="actionMethod"></param>
        /// <param name="useLegacyApiUrl">Use the base url instead of /api/v1/</param>
        /// <returns></returns>
        public async Task<ServiceResult<T>> GetJsonAsync<T>(string actionMethod, bool useLegacyApiUrl = false) where T : class
        {
            try
            {
                HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);

                if (Config.UseSecurity)
                    await AppendAccessTokenToHeadersAsync();

                var serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                // A GET has no body, so the retry below only needs to repeat the same URL on the
                // new client.
                var response = await HttpClient.GetAsync(serverPath + actionMethod);

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Warning(FunctionalPart.Diagnostics, "Failed sending", serverPath + actionMethod, response.StatusCode);

                    if (response.StatusCode == HttpStatusCode.Forbidden ||
                        response.StatusCode == HttpStatusCode.Unauthorized || // access token error
                        response.StatusCode == HttpStatusCode.MisdirectedRequest)
                    {
                        HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);
                        await AppendAccessTokenToHeadersAsync(forceRefreshToken: true);

                        serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                        response = await HttpClient.GetAsync(serverPath + actionMethod);

                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Error(FunctionalPart.Diagnostics, $"Message sent to the server permanently failed. Status Code: {response.StatusCode}", serverPath + actionMethod);
                            return ServiceResult<T>.Create().FailResult("Request to Server permanently failed: " + response.ReasonPhrase, response.StatusCode);
                        }
                    }
                    else
                    {
                        Logger.Warning(FunctionalPart.Diagnostics, $"Message sent to the server was not successful. Status Code: {response.StatusCode}");
                        return ServiceResult<T>.Create().FailResult("Request to Server failed: " + response.ReasonPhrase, response.StatusCode);
                    }
                }

                var result = await response.Content.ReadAsAsync<T>();
                return ServiceResult<T>.Create().SuccessResult(result, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Logger.Error(e, FunctionalPart.Diagnostics, "Error sending request to the server", actionMethod);
                // Exceptions here are reported with status 500 and the exception message.
                return ServiceResult<T>.Create().FailResult("Request to Server failed: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Puts JSON to the Server
        /// </summary>
        /// <param name="actionMethod"></param>
        /// <param name="message">JSON</param>
        /// <param name="useLegacyApiUrl">Use api/action url due to, APIs that are not exposed (/legacy), in containerized scenarios.</param>
        /// <returns>response body or an error message</returns>
        public async Task<ServiceResult<string>> PutJsonAsync(string actionMethod, string message, bool useLegacyApiUrl = false)
        {
            // The message is sent exactly as given: it is only converted to UTF-8 bytes, never
            // serialized or checked as JSON.
            var byteData = Encoding.GetBytes(message);
            var byteContent = new ByteArrayContent(byteData);
            byteContent.Headers.TryAddWithoutValidation("Content-Type", "application/json");

            try
            {
                HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);

                if (Config.UseSecurity)
                    await AppendAccessTokenToHeadersAsync();

                var serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                Logger.Debug(FunctionalPart.Diagnostics, "SENDING: " + message, serverPath + actionMethod);
                var response = await HttpClient.PutAsync(serverPath + actionMethod, byteContent);

                if (!response.IsSuccessStatusCode)
                {
                    Logger.Warning(FunctionalPart.Diagnostics, "Failed sending", serverPath + actionMethod, response.StatusCode);

                    if (response.StatusCode == HttpStatusCode.Forbidden ||
                        response.StatusCode == HttpStatusCode.Unauthorized || // access token error
                        response.StatusCode == HttpStatusCode.MisdirectedRequest)
                    {
                        HttpClient = HttpClientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(Config.ServerRequestTimeout);
                        await AppendAccessTokenToHeadersAsync(forceRefreshToken: true);

                        serverPath = await GetServerPath(useLegacyApiUrl).ConfigureAwait(false);
                        // The retry sends the same content object that was used on the first
                        // attempt.
                        response = await HttpClient.PutAsync(serverPath + actionMethod, byteContent);
                        // A failing retry throws here, so it is reported by the catch block as a
                        // 500 with the exception message rather than by the status check below.
                        response.EnsureSuccessStatusCode();

                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Error(FunctionalPart.Diagnostics, $"Message sent to the server permanently failed. Status Code: {response.StatusCode}", serverPath + actionMethod);
                            return ServiceResult<string>.Create().FailResult("Request to Server permanently failed: " + response.ReasonPhrase, response.StatusCode);
                        }
                    }
                    else
                    {
                        Logger.Warning(FunctionalPart.Diagnostics, $"Message sent to the server was not successful. Status Code: {response.StatusCode}");
                        return ServiceResult<string>.Create().FailResult("Request to Server failed: " + response.ReasonPhrase, response.StatusCode);
                    }
                }

                var result = await response.Content.ReadAsStringAsync();
                return ServiceResult<string>.Create().SuccessResult(result, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Logger.Error(e, FunctionalPart.Diagnostics, "Error sending request to the server", actionMethod);
                return ServiceResult<string>.Create().FailResult("Request to Server failed: " + e.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Adds the token as a Bearer Authorization header on the client currently in HttpClient; a
        /// null or empty token from the provider leaves the request without one.
        /// </summary>
        private async Task AppendAccessTokenToHeadersAsync(bool forceRefreshToken = false)
        {
            var token = await AuthenticationProvider.GetAccessToken(forceRefreshToken).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(token))
                HttpClient.DefaultRequestHeaders.TryAddWithoutValidation(HeaderNames.Authorization, $"Bearer {token}");
        }

        /// <summary>
        /// Builds the base URL that every action path is appended to by plain string concatenation.
        /// </summary>
        private async Task<string> GetServerPath(bool useLegacyApiUrl)
        {
            // Outside cloud mode the configured ServerBaseAddress is used: with useLegacyApiUrl a
            // base like host/api/v1/ becomes host/, otherwise Replace("/", "/") leaves it
            // unchanged.
            if (!Config.IsCloudMode)
                return Config.ServerBaseAddress.Replace(useLegacyApiUrl ? "/api/v1/" : "/", "/");

            // In cloud mode the provider's URL wins and the slash is added here, so host becomes
            // host/ for legacy calls and host/api/v1/ otherwise.
            var url = await AuthenticationProvider.GetServerUrl();
            if (!string.IsNullOrEmpty(url))
                return url + (useLegacyApiUrl ? "/" : "/api/v1/");

            // An empty or null provider URL falls back to the same rewrite of the configured
            // address as outside cloud mode.
            return Config.ServerBaseAddress.Replace(useLegacyApiUrl ? "/api/v1/" : "/", "/");
        }
    }
}
