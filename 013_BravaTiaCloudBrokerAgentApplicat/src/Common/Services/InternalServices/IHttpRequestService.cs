/*
 * Generic async HTTP contract addressed by a receiver id and a method path. Post, Put and Patch
 * each come in a default form and a WithoutCompress form. A typed GET returns a success flag with
 * the data, and a file GET returns bytes with metadata.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

public interface IHttpRequestService
{
    Task PostAsync<T>(int receiverId, string methodPath, T? data, CancellationToken cancellationToken = default);
    /// <summary>
    /// PutAsync and PatchAsync require a non-nullable T, while PostAsync and all three
    /// WithoutCompress variants accept T?.
    /// </summary>
    Task PutAsync<T>(int receiverId, string methodPath, T data, CancellationToken cancellationToken = default);
    Task PatchAsync<T>(int receiverId, string methodPath, T data, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Check Result before using Data; the tuple type alone does not say what Data holds on
    /// failure.
    /// </summary>
    Task<(bool Result, TResult Data)> GetAsync<TResult>(int receiverId, string methodPath,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the file name and its content type together with the bytes.
    /// </summary>
    Task<(bool success, byte[] fileBytes, string fileName, string contentType)> GetFileAsync(int receiverId,
        string methodPath, CancellationToken cancellationToken = default);

    Task PostWithoutCompressAsync<T>(int receiverId, string methodPath, T? data,
        CancellationToken cancellationToken = default);

    Task PutWithoutCompressAsync<T>(int receiverId, string methodPath, T? data,
        CancellationToken cancellationToken = default);

    Task PatchWithoutCompressAsync<T>(int receiverId, string methodPath, T? data,
        CancellationToken cancellationToken = default);
}
