/*
 * Calls two REST endpoints on a customer's BravaTia server: a GET for database connection details,
 * read from JSON, and a POST of an alert. Both go through InvokeMethodWithRetry. It resolves the
 * server URL through IServerUrlWorker and sends with a 120-second timeout. After a timeout or a
 * 421 or 503 status, it asks for the URL again and retries once only if the URL changed. Errors
 * are logged at each level and rethrown.
 */
using System.Net;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Response;
using Serilog;

namespace BravaTia.ExtPlatformService.Common.JalderenRestApi;

public class JalderenRestApiWorker
{
    private readonly IServerUrlWorker _serverUrlWorker;
    private const string DbConnectionDetailsApi = "/api/v1.0/service-now/db";
    private const string AlertsApi = "/api/v1.0/service-now/alerts";
    /// <summary>
    /// Multiplied by 1000 for CancelAfter, giving 120000 ms per attempt.
    /// </summary>
    private const int JalderenRequestTimeoutSec = 120;

    public JalderenRestApiWorker(IServerUrlWorker serverUrlWorker)
    {
        _serverUrlWorker = serverUrlWorker;
    }

    public async Task<BravaTiaServerConnectionDetails> GetDbConnectionDetailsAsync(string customerName = "")
    {
        try
        {
            // The empty object only fills the generic request parameter; GET sends no body.
            var response = await InvokeMethodWithRetry(DbConnectionDetailsApi, customerName, HttpMethod.Get, new object());
            var content = await response.Content.ReadAsStringAsync();

            // A non-success status that survived the retry logic is turned into an exception here.
            if (!response.IsSuccessStatusCode)
                throw new Exception($"BravaTia server responded with error. status={response.StatusCode}, message={content}");

            return JsonConvert.DeserializeObject<BravaTiaServerConnectionDetails>(content);
        }
        catch (Exception e)
        {
            Log.ForContext<JalderenRestApiWorker>().Error("GetDbConnectionDetails error. customerName=" + customerName + ". error message=" + e.Message);
            throw;
        }
    }

    /// <summary>
    /// Sends the alert as JSON with the property names written below. Message goes out as
    /// QueryInSqlFormat, and ErrorCode is sent as its ToString text.
    /// </summary>
    public async Task SendAlertAsync(string customerName, BaseApiResponse alertRequest)
    {
        try
        {
            var requestObject = new
            {
                ErrorMessage = alertRequest.ErrorMessage,
                ErrorCode = alertRequest.ErrorCode.ToString(),
                SyncId = alertRequest.SyncId,
                QueryInSqlFormat = alertRequest.Message
            };
            var response = await InvokeMethodWithRetry(AlertsApi, customerName, HttpMethod.Post, requestObject);
            var content = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
                throw new Exception($"BravaTia server responded with error. status={response.StatusCode}, message={content}");
        }
        catch (Exception e)
        {
            // Interpolating alertRequest uses its ToString output.
            Log.ForContext<JalderenRestApiWorker>().Error($"SendAlertAsync error. customerName={customerName}, alertRequest={alertRequest}, error message={e.Message}");
            throw;
        }
    }

    private async Task<HttpResponseMessage> InvokeMethodWithRetry<T>(string apiPath, string customerName, HttpMethod verb, T request)
    {
        var serverUrl = await _serverUrlWorker.GetServerUrl(customerName);

        var cts = new CancellationTokenSource();
        cts.CancelAfter(JalderenRequestTimeoutSec * 1000);
        HttpResponseMessage response;
        try
        {
            response = await InvokeHttpMethod(verb, serverUrl + apiPath, customerName, cts, request);
            // Other non-success statuses, such as 500, leave the try without a retry and are
            // returned to the caller, which throws.
            if (response.IsSuccessStatusCode)
                return response;

            // 421 and 503 are rethrown as TaskCanceledException so they take the same retry path
            // as a timeout, since a cancelled token also surfaces as TaskCanceledException.
            if (response.StatusCode == HttpStatusCode.MisdirectedRequest || response.StatusCode == HttpStatusCode.ServiceUnavailable)
                throw new TaskCanceledException();
        }
        catch (TaskCanceledException)
        {
            // The lookup is repeated with true as the second argument. Retrying only pays off if
            // that gives a different URL. The exception thrown below happens inside this catch
            // block, so the sibling catch does not log it.
            var newServerUrl = await _serverUrlWorker.GetServerUrl(customerName, true);
            if (serverUrl == newServerUrl)
                throw new Exception("BravaTia Server URL wasn't change. No need to retry. url=" + serverUrl);

            // A fresh token source gives the retry its own full 120 seconds, because the first one
            // may already be cancelled.
            cts = new CancellationTokenSource();
            cts.CancelAfter(JalderenRequestTimeoutSec * 1000);
            // The retry's response is returned whatever its status, and a second timeout
            // propagates without being logged here.
            response = await InvokeHttpMethod(verb, newServerUrl + apiPath, customerName, cts, request);
        }
        catch (Exception e)
        {
            // Reached only for failures other than cancellation, such as an unreachable host,
            // which are rethrown without a retry.
            Log.ForContext<JalderenRestApiWorker>()
                .Error($"InvokePostWithRetry error. url={serverUrl}, customerName={customerName}, error message={e.Message}");
            throw;
        }

        return response;
    }

    private async Task<HttpResponseMessage> InvokeHttpMethod<T>(HttpMethod verb, string url, string customerName, CancellationTokenSource cts, T request)
    {
        // The HttpClient comes per customer from IServerUrlWorker. The bare throw below keeps the
        // original exception type, so a timeout still reaches the retry catch as
        // TaskCanceledException.
        var httpClient = _serverUrlWorker.GetCustomerHttpClient(customerName);
        HttpResponseMessage response;
        try
        {
            if (verb == HttpMethod.Get)
            {
                response = await httpClient.GetAsync(url, cts.Token);
            }
            else if (verb == HttpMethod.Post)
            {
                // Newtonsoft serializes the request object, and the explicit content type marks
                // the body as application/json.
                var stringContent = new StringContent(JsonConvert.SerializeObject(request)) {Headers = { ContentType = new MediaTypeHeaderValue("application/json") }};
                response = await httpClient.PostAsync(url, stringContent, cts.Token);
            }
            else
            {
                // Only GET and POST are handled; any other verb fails here and is logged and
                // rethrown like a transport error.
                throw new Exception($"Verb {verb} not supported");    
            }
            
            
        }
        catch (Exception e)
        {
            Log.ForContext<JalderenRestApiWorker>().Error($"InvokeHttpMethod error. verb={verb}, url={url}, customerName={customerName}, error message ={e.Message}");
            throw;
        }

        return response;
    }
}
