/*
 * HttpClient extensions that fetch configuration values from the server or cloud service. Both set
 * the client's timeout, send a GET asking for JSON, read the body before checking the status so a
 * failure can quote it in an ApplicationException, and deserialize the body with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using BravaTia.Shared.DI;
using BravaTia.Shared.Models.Config.Responses;
using System.Net.Http.Headers;

namespace BravaTia.EUS.Services;

public static class HttpClientCloudExtensions
{
    public static async Task<ConfigResponse> LoadSecurityServiceSettings(this HttpClient client, IConfig config)
    {
        // Cloud mode targets CloudLocation plus "/api/v1/config/security-url"; otherwise
        // "config/security-url" is appended to ServerBaseAddress with no slash added, so that
        // address must end in one.
        var cloudClient = new SecurityServiceSettingRequest
        {
            Address = config.IsCloudMode
                ? config.CloudLocation + "/api/v1/config/security-url"
                : config.ServerBaseAddress + "config/security-url",
            Timeout = TimeSpan.FromSeconds(30)
        };
        // These change the client's default headers and timeout, which then apply to every later
        // request sent through the same client.
        client.DefaultRequestHeaders.Accept.Clear();
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        client.Timeout = cloudClient.Timeout;

        // for cloud clients it will be live url, for on-premise - server base url
        var customerUri = new Uri(cloudClient.Address);
        HttpResponseMessage resultCloud = await client.GetAsync(customerUri).ConfigureAwait(false);

        var jsonCloud = await resultCloud.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!resultCloud.IsSuccessStatusCode)
        {
            throw new ApplicationException(
                $"Failed to get OID url with response code {resultCloud.StatusCode} body {jsonCloud}");
        }

        return JsonConvert.DeserializeObject<ConfigResponse>(jsonCloud);
    }

    public static async Task<string> LoadBravatiaServerUrl(this HttpClient client, BravatiaServerUrlRequest request)
    {
        client.Timeout = request.Timeout;
        // Headers go on this message only, leaving the client's defaults as they are; a blank or
        // whitespace token sends no Authorization header.
        var message = new HttpRequestMessage(HttpMethod.Get, request.Address);
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        if (!string.IsNullOrWhiteSpace(request.AccessToken))
        {
            message.Headers.Add("Authorization", $"Bearer {request.AccessToken}");
        }

        var resultCloud = await client.SendAsync(message).ConfigureAwait(false);
        var jsonCloud = await resultCloud.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!resultCloud.IsSuccessStatusCode)
        {
            throw new ApplicationException(
                $"Failed to get bravatia server url with response code = {resultCloud.StatusCode}, body = {jsonCloud}");
        }

        // The body must be a JSON string literal, that is the URL in quotes; an unquoted URL would
        // fail to deserialize.
        return JsonConvert.DeserializeObject<string>(jsonCloud);
    }
}
