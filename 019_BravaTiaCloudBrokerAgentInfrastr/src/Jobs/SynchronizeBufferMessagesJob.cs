/*
 * Recurring job that logs when it is triggered and sends a SendBufferMessagesCommand through
 * MediatR, leaving the buffered-message work to that command's handler.
 */
using MediatR;

using Microsoft.Extensions.Logging;

using BravaTia.CloudBrokerAgent.Application.Common.Extensions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Jobs;

public class SynchronizeBufferMessagesJob(IMediator mediator, ILogger<SynchronizeBufferMessagesJob> logger) : IJob
{
    private readonly IMediator _mediator = mediator;
    private readonly ILogger<SynchronizeBufferMessagesJob> _logger = logger;

    public async Task ExecuteAsync()
    {
        _logger.LogInformation("SynchronizeBufferMessagesJob job has been triggered successfully.");

        try
        {
            await _mediator.Send(new SendBufferMessagesCommand());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "SynchronizeBufferMessagesJob job failed.");
            // Rethrowing after logging lets the failure reach whatever runs the job, so the run is
            // recorded as failed rather than as a success.
            throw;
        }
    }
}
