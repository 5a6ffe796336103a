namespace BravaTia.CloudBrokerAgent.Helpers;

public static class HttpResponseMessageExtension
{
    /// <summary>
    /// Throws HttpRequestException with the status and the body the server sent when the response
    /// is not a success.
    /// </summary>
    public static async Task ThrowIfFailedAsync(this HttpResponseMessage response, CancellationToken cancellationToken = default)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}", null, response.StatusCode);
    }
}
