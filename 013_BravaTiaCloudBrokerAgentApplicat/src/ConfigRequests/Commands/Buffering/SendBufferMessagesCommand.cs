/*
 * Drains the whole receiver buffer on request: messages are grouped by receiver, each receiver's
 * connection is checked, and messages of reachable receivers are sent one by one through
 * SendBufferMessageCommand and cleared after each send returns. A failed message is logged and
 * left buffered while the rest continue, and the handler itself never throws, since the outer
 * catch logs and swallows any other error.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Services.InternalServices;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

public record SendBufferMessagesCommand : IRequest;

public class SendBufferMessagesCommandHandler : IRequestHandler<SendBufferMessagesCommand>
{
    private readonly ILogger<SendBufferMessagesCommandHandler> _logger;
    private readonly IReceiverBufferService _receiverBufferService;
    private readonly IBrokerHubConnectorService _brokerHubConnectorService;
    private readonly IMediator _mediator;

    public SendBufferMessagesCommandHandler(
        ILogger<SendBufferMessagesCommandHandler> logger,
        IReceiverBufferService receiverBufferService,
        IBrokerHubConnectorService brokerHubConnectorService,
        IMediator mediator)
    {
        _logger = logger;
        _receiverBufferService = receiverBufferService;
        _brokerHubConnectorService = brokerHubConnectorService;
        _mediator = mediator;
    }

    public async Task Handle(SendBufferMessagesCommand request, CancellationToken cancellationToken)
    {
        try
        {
            var bufferMessages = _receiverBufferService.GetAllSortedByTime();

            // GroupBy keeps the order in which each receiver first appears and the original order
            // inside each group, so each receiver's messages go out in the order
            // GetAllSortedByTime gave them.
            var receiverGroups = bufferMessages.GroupBy(x => x.ReceiverId);

            foreach (var receiverGroup in receiverGroups)
            {
                var receiverId = receiverGroup.Key;

                // Check connection status before processing
                var isConnectionActive = await _brokerHubConnectorService.GetConnectionCheck(receiverId, cancellationToken);
                // An unreachable receiver is skipped without touching its messages, so they stay
                // buffered for a later run.
                if (!isConnectionActive)
                {
                    _logger.LogWarning("Skipping messages for receiver {ReceiverId}: Receiver connection failed",
                        receiverId);
                    continue;
                }

                _logger.LogInformation("Processing {Count} buffer messages for receiver {ReceiverId}",
                    receiverGroup.Count(), receiverId);

                foreach (var message in receiverGroup)
                {
                    try
                    {
                        await _mediator.Send(new SendBufferMessageCommand(message), cancellationToken);
                        // clear message from buffer once sent; a failed send throws and keeps it
                        _receiverBufferService.ClearById(message.Id);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the single-receiver handler, a failure here does not stop the
                        // group, so later messages for the same receiver can still be sent after
                        // one that stays buffered.
                        _logger.LogError(ex, "Failed to process buffer message {MessageId} for receiver {ReceiverId}",
                            message.Id, receiverId);
                        // Continue processing other messages even if one fails
                    }
                }
            }

            _logger.LogInformation("Completed processing all buffer messages");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error while processing buffer messages batch");
        }
    }
}
