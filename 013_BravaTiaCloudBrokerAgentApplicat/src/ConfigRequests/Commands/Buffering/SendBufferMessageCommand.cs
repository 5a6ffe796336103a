/*
 * Rebuilds one stored buffer message into its original payload type by reflection and delivers it
 * to its receiver's configuration endpoint with POST or PATCH. The checks run in a fixed order: a
 * missing type, an absent receiver, or a failed or null rebuild each logs and returns false
 * without any network call. The HTTP call runs only after a payload exists; its failures are
 * logged and rethrown, so the batch handlers leave the message buffered, while the outer catch
 * logs any other error and rethrows it too.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using System.Reflection;
using System.Text.Json;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

// Transport record to carry the loaded buffer entity
public record SendBufferMessageCommand(BufferMessage Message) : IRequest<bool>;

/// <summary>
/// Sends one buffered message. False means it was not sent for a known reason (no type, receiver
/// gone, payload could not be rebuilt); send failures are logged and rethrown, so callers keep the
/// message for a later attempt.
/// </summary>
public class SendBufferMessageHandler : IRequestHandler<SendBufferMessageCommand, bool>
{
    private readonly ILogger<SendBufferMessageHandler> _logger;
    private readonly IPersistorService _persistorService;
    private readonly IHttpRequestService _requestService;

    public SendBufferMessageHandler(
        ILogger<SendBufferMessageHandler> logger,
        IPersistorService persistorService,
        IHttpRequestService requestService)
    {
        _logger = logger;
        _persistorService = persistorService;
        _requestService = requestService;
    }

    public async Task<bool> Handle(SendBufferMessageCommand request, CancellationToken cancellationToken)
    {
        var message = request.Message;
        try
        {
            // Without a type there is nothing to close the generic GetBufferMessage method over,
            // so the message cannot be rebuilt.
            if (message.MessageType == null)
            {
                _logger.LogError("Cannot deserialize buffer message: MessageType is null for message with ID {MessageId}", message.Id);
                return false;
            }

            // Skip if receiver is no longer present
            if (!_persistorService.IsBrokerHubReceiverPresentById(message.ReceiverId))
            {
                _logger.LogWarning("Receiver with ID {ReceiverId} not found, skipping message send", message.ReceiverId);
                return false;
            }

            object? data;
            try
            {
                // GetBufferMessage is looked up on BufferMessage by name and closed over the
                // stored runtime type, because the payload type is only known as a Type value; the
                // null-conditional turns a missing method into null instead of an exception.
                var getBufferMessageMethod = typeof(BufferMessage)
                    .GetMethod("GetBufferMessage")
                    ?.MakeGenericMethod(message.MessageType);

                if (getBufferMessageMethod == null)
                {
                    _logger.LogError("Cannot find GetBufferMessage method for type {MessageType}", message.MessageTypeName);
                    return false;
                }

                // The null target means GetBufferMessage is called as a static method, with the
                // message itself as its only argument.
                data = getBufferMessageMethod.Invoke(null, [message]);
            }
            catch (Exception ex) when (ex is TargetInvocationException or InvalidOperationException or ArgumentException)
            {
                // Exceptions thrown inside GetBufferMessage arrive wrapped in
                // TargetInvocationException, so the inner message is logged when present;
                // ArgumentException also covers a stored type that breaks the method's generic
                // constraints.
                _logger.LogError(ex, "Failed to deserialize buffer message of type {MessageType}: {ErrorMessage}",
                    message.MessageTypeName, ex.InnerException?.Message ?? ex.Message);
                return false;
            }

            if (data == null)
            {
                _logger.LogError("Deserialized data is null for message of type {MessageType}", message.MessageTypeName);
                return false;
            }

            try
            {
                // Only POST and PATCH are supported; any other value throws into the catch below,
                // is logged like a failed send but not rethrown, so the message is skipped.
                switch (message.HttpMethodType)
                {
                    case HttpMethodType.Post:
                        // Both verbs use the same relative path, with the receiver id passed
                        // alongside it.
                        await _requestService.PostAsync<object>(message.ReceiverId, "api/v2/cloudbroker/configuration", data, cancellationToken);
                        break;
                    case HttpMethodType.Patch:
                        await _requestService.PatchAsync<object>(message.ReceiverId, "api/v2/cloudbroker/configuration", data, cancellationToken);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(
                            $"Unhandled HttpMethodType: {message.HttpMethodType} for message with ID {message.Id} " + 
                            " Please use either POST or PATCH HTTP method type or add new one. This message will be skipped.");
                }

                _logger.LogInformation("Successfully sent buffer message of type {MessageType} to receiver {ReceiverId}",
                    message.MessageTypeName, message.ReceiverId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to send buffer message of type {MessageType} to receiver {ReceiverId}: {ErrorMessage}",
                    message.MessageTypeName, message.ReceiverId, ex.Message);
                // Only the unhandled-verb case is swallowed here; every other send error is
                // rethrown, so the caller sees the failure and does not clear the message.
                if (ex is not ArgumentOutOfRangeException)
                {
                    throw;
                }
            }
        }
        catch (Exception ex)
        {
            // An error rethrown from the send block also lands here, so it is logged a second time
            // before it propagates.
            _logger.LogError(ex, "Unexpected error processing buffer message: {ErrorMessage}", ex.Message);
            throw;
        }

        // Also reached after an unhandled HttpMethodType, so true does not prove delivery.
        return true;
    }
}
