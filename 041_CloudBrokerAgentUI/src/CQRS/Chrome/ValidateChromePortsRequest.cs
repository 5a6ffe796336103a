using System.Diagnostics;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Interfaces;
using CloudBrokerAgentUI.ViewModels.Dialogs;
using MediatR;
using Microsoft.Extensions.Options;

namespace CloudBrokerAgentUI.CQRS.Chrome;

/// <summary>
/// Asked before the UI opens Chrome on the shared profile: Chrome needs a free remote-debugging port
/// of the GUI. When all are taken by an earlier Chrome, the user chooses to close it and go on, or to
/// try later (WasCancelled).
/// </summary>
public record ValidateChromePortsRequest : IRequest<ValidateChromePortsResponse>;

public record ValidateChromePortsResponse(bool CanProceed, bool WasCancelled = false, string? ErrorMessage = null);

public class ValidateChromePortsRequestHandler : IRequestHandler<ValidateChromePortsRequest, ValidateChromePortsResponse>
{
    private readonly IChromeService _chromeService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly ChromeSettings _settings;

    public ValidateChromePortsRequestHandler(IChromeService chromeService, IMessageBoxService messageBoxService, IOptions<ChromeSettings> settings)
    {
        _chromeService = chromeService;
        _messageBoxService = messageBoxService;
        _settings = settings.Value;
    }

    public Task<ValidateChromePortsResponse> Handle(ValidateChromePortsRequest request, CancellationToken cancellationToken)
    {
        var ports = _settings.GUIRemoteDebuggingPorts ?? [];
        if (ports.Count == 0)
        {
            return Task.FromResult(new ValidateChromePortsResponse(false, false, "No remote debugging port is configured for Chrome."));
        }
        if (ports.Any(port => !_chromeService.IsPortInUse(port)))
        {
            return Task.FromResult(new ValidateChromePortsResponse(true));
        }

        if (_messageBoxService.ShowCloseChromeConfirmation(null, true) != CloseChromeConfirmationViewModel.ChromeConfirmationResult.StopAndContinue)
        {
            return Task.FromResult(new ValidateChromePortsResponse(false, true));
        }

        foreach (var chrome in Process.GetProcessesByName("chrome"))
        {
            chrome.Kill(true);
        }
        return Task.FromResult(new ValidateChromePortsResponse(true));
    }
}
