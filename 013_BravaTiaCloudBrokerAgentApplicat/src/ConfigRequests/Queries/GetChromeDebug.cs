using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

/// <summary>
/// Asks for the stored Chrome debug flag.
/// </summary>
public record GetChromeDebug : IRequest<bool>;

/// <summary>
/// Handles the <see cref="GetChromeDebug"/> request.
/// </summary>
public class GetChromeDebugHandler : IRequestHandler<GetChromeDebug, bool>
{
    private readonly IPersistorService _persistorService;

    public GetChromeDebugHandler(IPersistorService persistorService)
    {
        _persistorService = persistorService;
    }

    /// <summary>
    /// Handles the request to get the Chrome debug status.
    /// </summary>
    /// <param name="request">The request object.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The Chrome debug status.</returns>
    public Task<bool> Handle(GetChromeDebug request, CancellationToken cancellationToken)
    {
        // Read synchronously from the persistor; no default is applied here, so the stored value
        // is returned as is.
        var chromeDebug = _persistorService.GetChromeDebug();
        return Task.FromResult(chromeDebug);
    }
}
