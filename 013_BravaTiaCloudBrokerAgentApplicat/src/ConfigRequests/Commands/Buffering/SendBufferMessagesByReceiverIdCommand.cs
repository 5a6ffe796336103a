/*
 * Flushes the buffer for a single receiver: after confirming the receiver exists, it filters the
 * time-sorted buffer to that receiver and sends each message through SendBufferMessageCommand via
 * MediatR, clearing it from the buffer after each send returns. Unlike the all-receivers handler,
 * the first send that throws stops the run, leaving that message and every later one buffered, and
 * the method reports false.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

public record SendBufferMessagesByReceiverIdCommand(int ReceiverId) : IRequest<bool>;

/// <summary>
/// Sends one receiver's buffered messages oldest first and removes each once sent or skipped.
/// Returns false if the receiver is missing, nothing is buffered, or any step throws.
/// </summary>
public class SendBufferMessagesByReceiverIdCommandHandler : IRequestHandler<SendBufferMessagesByReceiverIdCommand, bool>
{
    private readonly ILogger<SendBufferMessagesByReceiverIdCommandHandler> _logger;
    private readonly IPersistorService _persistorService;
    private readonly IReceiverBufferService _receiverBufferService;
    private readonly IMediator _mediator;

    public SendBufferMessagesByReceiverIdCommandHandler(
        ILogger<SendBufferMessagesByReceiverIdCommandHandler> logger,
        IPersistorService persistorService,
        IReceiverBufferService receiverBufferService,
        IMediator mediator
    )
    {
        _logger = logger;
        _persistorService = persistorService;
        _receiverBufferService = receiverBufferService;
        _mediator = mediator;
    }

    public async Task<bool> Handle(SendBufferMessagesByReceiverIdCommand request, CancellationToken cancellationToken)
    {
        var receiverId = request.ReceiverId;
        try
        {
            if (!_persistorService.IsBrokerHubReceiverPresentById(receiverId))
            {
                _logger.LogWarning("Skipping messages for receiver {ReceiverId}: Receiver not found or service disabled",
                    receiverId);
                return false;
            }

            // Filtering keeps the order GetAllSortedByTime returns, and ToList takes a snapshot,
            // so clearing entries inside the loop does not change the sequence being walked.
            var messages = _receiverBufferService.GetAllSortedByTime()
                .Where(x => x.ReceiverId == receiverId)
                .ToList();

            // ClientId is only used in log lines; it falls back to an empty string when the
            // receiver lookup returns null.
            var clientId = _persistorService.GetBrokerHubReceiverById(receiverId)?.ClientId ?? string.Empty;

            if (!messages.Any())
            {
                _logger.LogInformation("No buffer messages found for receiver {ReceiverId} (ClientId: {ClientId})", receiverId, clientId);
                // An empty buffer returns false just like a missing receiver, so false alone does
                // not mean a failure.
                return false;
            }

            _logger.LogInformation("Processing {Count} buffer messages for receiver {ReceiverId} (ClientId: {ClientId})",
                messages.Count, receiverId, clientId);

            foreach (var message in messages)
            {
                try
                {
                    // The bool result is ignored, so a message skipped for a known reason (false)
                    // is still cleared; only an exception keeps it.
                    await _mediator.Send(new SendBufferMessageCommand(message), cancellationToken);
                    _receiverBufferService.ClearById(message.Id);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to process buffer message {MessageId} for receiver {ReceiverId} (ClientId: {ClientId})",
                        message.Id, receiverId, clientId);
                    // Returning here means no later message for this receiver is sent after one
                    // has failed; the failed and remaining messages stay buffered for the next
                    // run.
                    return false;
                }
            }

            _logger.LogInformation("Completed processing buffer messages for receiver {ReceiverId} (ClientId: {ClientId})", receiverId, clientId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error while processing buffer messages for receiver {ReceiverId}", receiverId);
            return false;
        }
        return true;
    }
}
