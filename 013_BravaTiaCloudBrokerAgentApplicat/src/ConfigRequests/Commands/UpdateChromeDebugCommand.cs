/*
 * Passes the enable flag to the persistor service as a stored debug setting and reports the
 * outcome as a text message.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;

public record UpdateChromeDebugCommand(bool enable) : IRequest<string>;

public class UpdateChromeDebugHandler : IRequestHandler<UpdateChromeDebugCommand, string>
{
    private readonly IPersistorService _persistorService;

    public UpdateChromeDebugHandler(IPersistorService persistorService)
    {
        _persistorService = persistorService;
    }

    public Task<string> Handle(UpdateChromeDebugCommand request, CancellationToken cancellationToken)
    {
        try
        {
            _persistorService.UpdateChromeDebug(request.enable);
            return Task.FromResult("Success. Receiver updated successfully");
        }
        catch (Exception ex)
        {
            // Exceptions never reach the caller. They come back as a string carrying the exception
            // message.
            return Task.FromResult("Unable to update receiver: " + ex.Message);
        }
    }
}
