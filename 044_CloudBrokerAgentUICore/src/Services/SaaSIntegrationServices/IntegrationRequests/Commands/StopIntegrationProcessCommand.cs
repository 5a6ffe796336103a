using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands;

/// <summary>
/// Ends a recording: the recorder writes its script when the user closes its browser. With
/// waitForRecorder the command waits for that; it succeeds when the recorded script is there.
/// </summary>
public record StopIntegrationProcessCommand(string serviceUrl, bool waitForRecorder) : IRequest<bool>;

public class StopIntegrationProcessCommandHandler : IRequestHandler<StopIntegrationProcessCommand, bool>
{
    private readonly ILogger<StopIntegrationProcessCommandHandler> _logger;

    public StopIntegrationProcessCommandHandler(ILogger<StopIntegrationProcessCommandHandler> logger)
    {
        _logger = logger;
    }

    public async Task<bool> Handle(StopIntegrationProcessCommand request, CancellationToken cancellationToken)
    {
        var processKey = IntegrationHelper.ParseServiceNameFromUrl(request.serviceUrl);
        if (StartIntegrationProcessCommandHandler.Recorders.TryRemove(processKey, out var recorder))
        {
            if (!recorder.IsCompleted && !request.waitForRecorder)
            {
                StartIntegrationProcessCommandHandler.Recorders.TryAdd(processKey, recorder);
                return false;
            }
            _logger.LogInformation("Recorder for {ProcessKey} exited with {ExitCode}", processKey, await recorder.WaitAsync(cancellationToken));
        }

        return File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "Records", $"integration_{processKey}.cs"));
    }
}
