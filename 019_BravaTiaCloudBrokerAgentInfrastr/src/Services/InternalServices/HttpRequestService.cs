/*
 * Sends JSON bodies and GET requests to a broker hub receiver's server through one HttpClient,
 * adding an access token when one is available. Each call resolves the receiver's connection data
 * through TokenRequest, which reads the stored receiver and keeps a TokenRequestDto in the cache.
 * GetServerPath turns that data into a base URL ending in '/', and the method path is appended to
 * it. Post, Put and Patch go through SendAsync, which gzips the body, or SendWithoutCompressAsync,
 * which sends plain JSON; both throw on failure. GetAsync and GetFileAsync catch every exception,
 * log it and return a false flag in a tuple. The send paths and GetFileAsync write the token into
 * the client's default headers, so it stays there for later calls, while GetAsync puts it on the
 * single request.
 */
using System.IO.Compression;
using System.Text.Json;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.CacheService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService;
using BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices;

public class HttpRequestService : IHttpRequestService
{
    /// <summary>
    /// Shared by every method; its DefaultRequestHeaders.Authorization is overwritten or cleared on
    /// each send, so it carries state from one call into the next.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly IAuthenticationProviderService _authenticationProviderService;
    private readonly IPersistorService _persistorService;
    /// <summary>
    /// Holds one TokenRequestDto per receiver, keyed by
    /// CacheConstants.GetBrokerHubConnectorTokenKey.
    /// </summary>
    private readonly ICloudBrokerAgentCache _cloudBrokerAgentCache;
    private readonly ILogger<HttpRequestService> _logger;

    public HttpRequestService(
        HttpClient httpClient,
        IAuthenticationProviderService authenticationProviderService,
        IPersistorService persistorService,
        ICloudBrokerAgentCache cloudBrokerAgentCache,
        ILogger<HttpRequestService> logger)
    {
        _httpClient = httpClient;
        _authenticationProviderService = authenticationProviderService;
        _persistorService = persistorService;
        _cloudBrokerAgentCache = cloudBrokerAgentCache;
        _logger = logger;
    }

    public Task PostAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        // SendAsync calls the delegate without a token, so this lambda captures the caller's
        // cancellationToken and passes it to HttpClient itself.
        return SendAsync(receiverId, methodPath, data, async (x, y, c) => await x.PostAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    public Task PutAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        return SendAsync(receiverId, methodPath, data, async (x, y, c) => await x.PutAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    public Task PatchAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        return SendAsync(receiverId, methodPath, data, async (x, y, c) => await x.PatchAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Same flow as PostAsync, but the JSON body is sent as is, with no gzip step and no
    /// Content-Encoding header.
    /// </summary>
    public Task PostWithoutCompressAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        return SendWithoutCompressAsync(receiverId, methodPath, data,
            async (x, y, c) => await x.PostAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    public Task PutWithoutCompressAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        return SendWithoutCompressAsync(receiverId, methodPath, data,
            async (x, y, c) => await x.PutAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    public Task PatchWithoutCompressAsync<T>(int receiverId, string methodPath, T data,
        CancellationToken cancellationToken = default)
    {
        return SendWithoutCompressAsync(receiverId, methodPath, data,
            async (x, y, c) => await x.PatchAsync(y, c, cancellationToken),
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Returns (true, value) only when the receiver exists, the status is a success and the body is
    /// not empty. The body is read with default JsonSerializer options, so a literal null body
    /// gives (true, null). Timeouts, cancellation and JSON errors all end in (false, default).
    /// </summary>
    public async Task<(bool Result, TResult? Data)> GetAsync<TResult>(int receiverId, string methodPath,
        CancellationToken cancellationToken = default)
    {
        try
        {
            if (_persistorService.IsBrokerHubReceiverPresentById(receiverId))
            {
                var tokenRequest = TokenRequest(receiverId);
                // serverPath starts as null, so the ??= below always calls GetServerPath.
                string? serverPath = null;
                var tokenResult = await _authenticationProviderService.GetAccessTokenAsync(tokenRequest, cancellationToken);
                if (string.IsNullOrEmpty(tokenResult?.AccessToken))
                {
                    // With no token, any Authorization header left on the shared client is
                    // removed so none is sent.
                    _httpClient.DefaultRequestHeaders.Authorization = null;
                }

                // Unlike the send methods, this path does not reject an empty server path; the
                // request then uses methodPath alone.
                serverPath ??= GetServerPath(tokenRequest);

                var fullServerPath = serverPath + methodPath;
                using var request = new HttpRequestMessage(HttpMethod.Get, fullServerPath);
                if (!string.IsNullOrEmpty(tokenResult?.AccessToken))
                {
                    // The token is set on this request only, so it does not reach other calls.
                    request.Headers.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", tokenResult.AccessToken);
                }

                var response = await _httpClient.SendAsync(request, cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync(cancellationToken);

                    if (!string.IsNullOrEmpty(result))
                    {
                        var deserializedResult = JsonSerializer.Deserialize<TResult>(result);
                        return (true, deserializedResult);
                    }

                    _logger.LogInformation("content is blank or null");
                    return (false, default);
                }

                // A non-success status returns false without logging the status code.
                return (false, default);
            }

            _logger.LogError("Broker hub connection not present");
            return (false, default);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending request to Server");
            return (false, default);
        }
    }

    /// <summary>
    /// Makes no receiver-presence check. Any failure during lookup, token fetch or download is
    /// logged and returned as (false, [], "", "").
    /// </summary>
    public async Task<(bool success, byte[] fileBytes, string fileName, string contentType)> GetFileAsync(
        int receiverId,
        string methodPath,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var tokenRequest = TokenRequest(receiverId);
            var serverPath = GetServerPath(tokenRequest);
            var tokenResult = await _authenticationProviderService.GetAccessTokenAsync(tokenRequest, cancellationToken);

            if (!string.IsNullOrEmpty(tokenResult?.AccessToken))
            {
                _httpClient.SetBearerToken(tokenResult.AccessToken);
            }
            else
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
            }

            var fullServerPath = serverPath + methodPath;
            // ResponseHeadersRead returns once the headers arrive, and the body is then streamed
            // into memory below. The using disposes the response on every exit path.
            using var response = await _httpClient.GetAsync(
                fullServerPath,
                HttpCompletionOption.ResponseHeadersRead,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogWarning(
                    "GET file request failed. StatusCode: {StatusCode}",
                    response.StatusCode);
                return (false, [], string.Empty, string.Empty);
            }

            await using var responseStream = await response.Content.ReadAsStreamAsync(cancellationToken);

            // The buffer is sized from Content-Length when the server sends it, so the copy does
            // not have to grow the buffer; without the header it starts at 0 and grows as needed.
            await using var memoryStream = new MemoryStream((int?)response.Content.Headers.ContentLength ?? 0);
            await responseStream.CopyToAsync(memoryStream, cancellationToken);

            var fileBytes = memoryStream.ToArray();

            // The RFC 6266 filename* value (FileNameStar) wins over the plain filename; when
            // neither is present the name stays empty.
            var fileName = string.Empty;
            if (response.Content.Headers.ContentDisposition != null &&
                !string.IsNullOrWhiteSpace(response.Content.Headers.ContentDisposition.FileNameStar))
            {
                fileName = response.Content.Headers.ContentDisposition.FileNameStar;
            }
            else if (response.Content.Headers.ContentDisposition != null &&
                     !string.IsNullOrWhiteSpace(response.Content.Headers.ContentDisposition.FileName))
            {
                fileName = response.Content.Headers.ContentDisposition.FileName;
            }

            // Strips surrounding quotes, so a header value of "report.pdf" becomes report.pdf.
            fileName = fileName?.Trim('"') ?? string.Empty;

            // ToString keeps any parameters, for example "text/plain; charset=utf-8"; without the
            // header, the generic binary type is reported.
            var contentType = response.Content.Headers.ContentType?.ToString() ?? "application/octet-stream";

            return (true, fileBytes, fileName, contentType);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error downloading file from Server");
            return (false, [], string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Steps run in this order: serialize, gzip, check the gzip header, build the content, check
    /// the receiver, resolve the path, apply the token, send. Every failure ends in an exception
    /// for the caller; none is returned as a value.
    /// </summary>
    private async Task SendAsync<T>(int receiverId, string methodPath, T data,
        Func<HttpClient, string, HttpContent, Task<HttpResponseMessage>> action,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var jsonData = JsonSerializer.SerializeToUtf8Bytes(data);

            // SerializeToUtf8Bytes writes a null payload as the four bytes null, so it passes this
            // check.
            if (jsonData == null || jsonData.Length == 0)
            {
                _logger.LogWarning("Serialized data is empty for type {Type}", typeof(T).Name);
                throw new InvalidOperationException($"Cannot serialize {typeof(T).Name} to JSON");
            }

            _logger.LogDebug("Serialized data size: {Size} bytes for {Type}",
                jsonData.Length, typeof(T).Name);

            byte[] compressedData;
            using (var compressedStream = new MemoryStream())
            {
                // The gzip trailer is written when this inner block disposes the GZipStream.
                // Calling ToArray on the MemoryStream after it is closed still returns all its
                // bytes, and calling it earlier would miss the trailer.
                await using (var gzip = new GZipStream(
                                 compressedStream,
                                 CompressionLevel.Fastest,
                                 leaveOpen: false))
                {
                    await gzip.WriteAsync(jsonData, cancellationToken);
                    await gzip.FlushAsync(cancellationToken);
                }

                compressedData = compressedStream.ToArray();
            }

            // Every gzip stream starts with the magic bytes 0x1F 0x8B (RFC 1952), so any other
            // start means the output is not gzip.
            if (compressedData.Length < 2 || compressedData[0] != 0x1F || compressedData[1] != 0x8B)
            {
                _logger.LogError("Invalid GZIP data produced. First bytes: {Byte0:X2} {Byte1:X2}",
                    compressedData.Length > 0 ? compressedData[0] : 0,
                    compressedData.Length > 1 ? compressedData[1] : 0);
                throw new InvalidOperationException("Failed to create valid GZIP compressed data");
            }

            // Example: 1000 JSON bytes compressed to 250 give a ratio of 0.25, logged as 25.00 %.
            _logger.LogDebug("Compressed data size: {CompressedSize} bytes (original: {OriginalSize} bytes, ratio: {Ratio:P})",
                compressedData.Length, jsonData.Length, (double)compressedData.Length / jsonData.Length);

            var byteContent = new ByteArrayContent(compressedData);
            // Headers are cleared and then set explicitly: Content-Type has no charset parameter,
            // and Content-Encoding tells the server to gunzip the body.
            byteContent.Headers.Clear();
            byteContent.Headers.Add("Content-Type", "application/json");
            byteContent.Headers.Add("Content-Encoding", "gzip");

            if (!byteContent.Headers.Contains("Content-Encoding"))
            {
                _logger.LogError("Failed to set Content-Encoding header");
                throw new InvalidOperationException("Failed to set Content-Encoding header");
            }


            // This is checked only after serialization and compression, so errors in the payload
            // surface before a missing receiver does.
            if (!_persistorService.IsBrokerHubReceiverPresentById(receiverId))
            {
                _logger.LogError("Broker Hub connector still not set for receiver {ReceiverId}", receiverId);
                throw new InvalidOperationException($"Broker Hub receiver {receiverId} not found");
            }

            var tokenRequest = TokenRequest(receiverId);
            var serverPath = GetServerPath(tokenRequest);

            // An empty URL from TokenRequest gives an empty server path, which this method refuses
            // to send to.
            if (string.IsNullOrEmpty(serverPath))
            {
                _logger.LogError("Server path is empty for receiver {ReceiverId}", receiverId);
                throw new InvalidOperationException($"Server path not configured for receiver {receiverId}");
            }

            // A missing token is only logged; the request still goes out, without an
            // Authorization header.
            var tokenResult = await _authenticationProviderService.GetAccessTokenAsync(tokenRequest, cancellationToken);
            if (!string.IsNullOrEmpty(tokenResult?.AccessToken))
            {
                // SetBearerToken (IdentityModel) sets the client's default Authorization header,
                // so it stays until the next call overwrites or clears it.
                _httpClient.SetBearerToken(tokenResult.AccessToken);
            }
            else
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
                _logger.LogWarning("No access token available for receiver {ReceiverId}", receiverId);
            }

            var fullServerPath = serverPath + methodPath;

            _logger.LogDebug("Sending {Method} request to {Path} with {Size} bytes (compressed)",
                action.Method.Name, fullServerPath, compressedData.Length);

            // The content is passed to the delegate, and the delegate picks the HTTP verb.
            var response = await action(_httpClient, fullServerPath, byteContent);

            await response.ThrowIfFailedAsync(cancellationToken);

            _logger.LogDebug("Request to {Path} completed successfully with status {StatusCode}",
                fullServerPath, response.StatusCode);
        }
        catch (JsonException ex)
        {
            // Only JsonException and IOException are wrapped in InvalidOperationException.
            // Everything else, including the InvalidOperationExceptions thrown above and
            // cancellations, is logged again in the last catch and rethrown unchanged.
            _logger.LogError(ex, "JSON serialization error for type {Type}", typeof(T).Name);
            throw new InvalidOperationException($"Failed to serialize {typeof(T).Name} to JSON", ex);
        }
        catch (IOException ex)
        {
            _logger.LogError(ex, "IO error during compression for type {Type}", typeof(T).Name);
            throw new InvalidOperationException($"Failed to compress data for {typeof(T).Name}", ex);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending request to Server for receiver {ReceiverId}", receiverId);
            throw;
        }
    }

    /// <summary>
    /// Same checks, path, token handling and error handling as SendAsync, minus compression; with
    /// no IOException catch, stream errors rethrow unchanged.
    /// </summary>
    private async Task SendWithoutCompressAsync<T>(int receiverId, string methodPath, T data,
        Func<HttpClient, string, HttpContent, Task<HttpResponseMessage>> action,
        CancellationToken cancellationToken = default)
    {
        try
        {
            var byteData = JsonSerializer.SerializeToUtf8Bytes(data);

            if (byteData == null || byteData.Length == 0)
            {
                _logger.LogWarning("Serialized data is empty for type {Type}", typeof(T).Name);
                throw new InvalidOperationException($"Cannot serialize {typeof(T).Name} to JSON");
            }

            var byteContent = new ByteArrayContent(byteData);
            byteContent.Headers.Clear();
            byteContent.Headers.Add("Content-Type", "application/json");

            if (!_persistorService.IsBrokerHubReceiverPresentById(receiverId))
            {
                _logger.LogError("Broker Hub connector still not set for receiver {ReceiverId}", receiverId);
                throw new InvalidOperationException($"Broker Hub receiver {receiverId} not found");
            }

            var tokenRequest = TokenRequest(receiverId);
            var serverPath = GetServerPath(tokenRequest);

            if (string.IsNullOrEmpty(serverPath))
            {
                _logger.LogError("Server path is empty for receiver {ReceiverId}", receiverId);
                throw new InvalidOperationException($"Server path not configured for receiver {receiverId}");
            }

            var tokenResult = await _authenticationProviderService.GetAccessTokenAsync(tokenRequest, cancellationToken);
            if (!string.IsNullOrEmpty(tokenResult?.AccessToken))
            {
                _httpClient.SetBearerToken(tokenResult.AccessToken);
            }
            else
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
            }

            var fullServerPath = serverPath + methodPath;

            _logger.LogDebug("Sending {Method} request to {Path} with {Size} bytes (uncompressed)",
                action.Method.Name, fullServerPath, byteData.Length);

            var response = await action(_httpClient, fullServerPath, byteContent);

            await response.ThrowIfFailedAsync(cancellationToken);

            _logger.LogDebug("Request to {Path} completed successfully with status {StatusCode}",
                fullServerPath, response.StatusCode);
        }
        catch (JsonException ex)
        {
            _logger.LogError(ex, "JSON serialization error for type {Type}", typeof(T).Name);
            throw new InvalidOperationException($"Failed to serialize {typeof(T).Name} to JSON", ex);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending request to Server for receiver {ReceiverId}", receiverId);
            throw;
        }
    }

    private static string NormalizeBasePath(string path)
    {
        return path.EndsWith('/') ? path : path + "/";
    }

    private static string GetServerPath(TokenRequestDto tokenRequest)
    {
        // A null or empty URL gives "", which the send methods reject.
        return string.IsNullOrEmpty(tokenRequest.URL)
            ? string.Empty
            : NormalizeBasePath(tokenRequest.URL);
    }

    /// <summary>
    /// Returns the cached TokenRequestDto for the receiver when there is one. Otherwise it builds a
    /// new one from the stored receiver and caches it. Cache errors on read or write are only
    /// logged, so a failing cache just means the dto is rebuilt on every call.
    /// </summary>
    private TokenRequestDto TokenRequest(int receiverId)
    {
        var entityData = _persistorService.GetBrokerHubReceiverById(receiverId);
        try
        {
            var cachedToken = _cloudBrokerAgentCache.GetData<TokenRequestDto>(
                CacheConstants.GetBrokerHubConnectorTokenKey(entityData!));
            if (cachedToken != null) return cachedToken;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting token from cache");
        }

        // A null or empty client id or secret becomes string.Empty; scope, location and timeout
        // are passed as stored.
        var tokenRequest = new TokenRequestDto(
            !string.IsNullOrEmpty(entityData.ClientId)
                ? entityData.ClientId
                : string.Empty,
            !string.IsNullOrEmpty(entityData.ClientSecret)
                ? entityData.ClientSecret
                : string.Empty,
            entityData.Scope,
            entityData.Location,
            entityData.RequestTimeoutSeconds);
        try
        {
            // The entry is cached with 5-minute and 2-minute spans, so a change to the stored
            // receiver is not seen while that entry stays in the cache.
            _cloudBrokerAgentCache.SetData(
                CacheConstants.GetBrokerHubConnectorTokenKey(entityData!),
                tokenRequest, TimeSpan.FromMinutes(5),
                TimeSpan.FromMinutes(2));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error saving token in cache");
        }

        return tokenRequest;
    }
}
