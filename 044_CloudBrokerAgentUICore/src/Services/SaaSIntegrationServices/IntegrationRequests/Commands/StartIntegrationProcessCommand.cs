using System.Collections.Concurrent;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands;

/// <summary>
/// Starts recording an integration: Playwright's recorder opens the service's site in a browser of
/// the given viewport ("width,height") and writes what the user does to
/// Records/integration_{key}.cs, the script ExecuteIntegrationProcessCommand replays. The
/// integration is kept at the agent under the key of the URL.
/// </summary>
public record StartIntegrationProcessCommand(string serviceUrl, string viewportSize) : IRequest<bool>;

public class StartIntegrationProcessCommandHandler : IRequestHandler<StartIntegrationProcessCommand, bool>
{
    /// <summary>The running recorders by process key; the recorder ends when its browser is closed.</summary>
    internal static readonly ConcurrentDictionary<string, Task<int>> Recorders = new();

    private readonly ILogger<StartIntegrationProcessCommandHandler> _logger;
    private readonly IIntegrationService _integrationService;

    public StartIntegrationProcessCommandHandler(ILogger<StartIntegrationProcessCommandHandler> logger, IIntegrationService integrationService)
    {
        _logger = logger;
        _integrationService = integrationService;
    }

    public async Task<bool> Handle(StartIntegrationProcessCommand request, CancellationToken cancellationToken)
    {
        var processKey = IntegrationHelper.ParseServiceNameFromUrl(request.serviceUrl);
        if (Recorders.TryGetValue(processKey, out var running) && !running.IsCompleted)
        {
            _logger.LogWarning("A recording is already running for {ProcessKey}", processKey);
            return false;
        }

        if (!(await _integrationService.GetIntegrations()).Any(x => x.Name == processKey))
        {
            await _integrationService.AddIntegration(new Integration
            {
                Name = processKey,
                Url = request.serviceUrl,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            });
        }

        var recordsDirectory = Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "Records")).FullName;
        string[] arguments = ["codegen", "--target", "csharp", "--viewport-size", request.viewportSize,
            "-o", Path.Combine(recordsDirectory, $"integration_{processKey}.cs"), request.serviceUrl];
        Recorders[processKey] = Task.Run(() => Microsoft.Playwright.Program.Main(arguments));
        _logger.LogInformation("Recording started for {ProcessKey}", processKey);
        return true;
    }
}
