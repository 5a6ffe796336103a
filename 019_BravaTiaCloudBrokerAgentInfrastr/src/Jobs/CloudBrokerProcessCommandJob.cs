/*
 * Runs as a scheduled job that sends a ProcessBrokerCommand through MediatR, so the registered
 * handler processes the broker commands while this class only logs and reports failure.
 */
using Hangfire;
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ProcessBrokerCommand;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Jobs;

[DisableConcurrentExecution(timeoutInSeconds: 10*60/*10 minutes =  600 sec*/)]
public class CloudBrokerProcessCommandJob : IJob
{
    private readonly ISender _sender;
    private readonly ILogger<CloudBrokerProcessCommandJob> _logger;

    public CloudBrokerProcessCommandJob(ISender sender, ILogger<CloudBrokerProcessCommandJob> logger)
    {
        _sender = sender;
        _logger = logger;
    }

    /// <summary>
    /// A second run waits up to 600 seconds for the lock on this method and fails rather than
    /// running at the same time.
    /// </summary>
    [DisableConcurrentExecution(timeoutInSeconds: 10*60 /*10 minutes =  600 sec*/)]
    public async Task ExecuteAsync()
    {
        _logger.LogInformation("CloudBrokerProcessCommandJob job has been triggered successfully.");
        try
        {
            await _sender.Send(new ProcessBrokerCommand());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "CloudBrokerProcessCommandJob job failed.");
            // Rethrowing after logging lets Hangfire record the run as failed.
            throw;
        }
    }
}
