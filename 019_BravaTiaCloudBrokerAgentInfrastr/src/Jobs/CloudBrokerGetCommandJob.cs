/*
 * Runs as a scheduled job that sends a CallBrokerCommand through MediatR, so the registered
 * handler does the broker work while this class only logs and reports failure.
 */
using Hangfire;
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.CallBrokerCommand;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Jobs;

[DisableConcurrentExecution(timeoutInSeconds: 5*60/*5 minutes =  300 sec*/)]
public class CloudBrokerGetCommandJob : IJob
{
    private readonly ISender _sender;
    private readonly ILogger<CloudBrokerGetCommandJob> _logger;

    public CloudBrokerGetCommandJob(ISender sender, ILogger<CloudBrokerGetCommandJob> logger)
    {
        _sender = sender;
        _logger = logger;
    }

    /// <summary>
    /// Hangfire takes a lock for this method, so a second run waits up to 300 seconds for it and
    /// fails instead of overlapping.
    /// </summary>
    [DisableConcurrentExecution(timeoutInSeconds: 5*60 /*5 minutes =  300 sec*/)]
    public async Task ExecuteAsync()
    {
        _logger.LogInformation("CloudBrokerGetCommandJob job has been triggered successfully.");
        try
        {
            await _sender.Send(new CallBrokerCommand());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "CloudBrokerGetCommandJob job failed.");
            // Rethrowing after logging lets Hangfire record the run as failed.
            throw;
        }
    }
}
