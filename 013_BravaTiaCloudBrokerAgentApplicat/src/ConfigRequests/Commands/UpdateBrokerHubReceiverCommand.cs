/*
 * Applies an edited broker hub receiver to the store. The command is itself a receiver DTO, which
 * is mapped to the domain entity, stamped with the current UTC time and handed to the persistor
 * service under its Id. The result is always a status string, never a thrown exception.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;

public record UpdateBrokerHubReceiverCommand : BrokerHubReceiverDto, IRequest<string>;

public class UpdateBrokerHubReceiverHandler : IRequestHandler<UpdateBrokerHubReceiverCommand, string>
{
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;

    public UpdateBrokerHubReceiverHandler(IPersistorService persistorService, IMapper mapper)
    {
        _persistorService = persistorService;
        _mapper = mapper;
    }

    public Task<string> Handle(UpdateBrokerHubReceiverCommand request, CancellationToken cancellationToken)
    {
        try
        {
            if (!request.Id.HasValue)
            {
                // This exception is caught below in the same method, so a missing Id comes back as
                // the failure string, not as a thrown error.
                throw new ArgumentException("Receiver ID cannot be null", nameof(request));
            }

            var receiverId = request.Id.Value;
            var receiverData = _mapper.Map<BrokerHubReceiver>(request);
            // This is set after mapping so it replaces whatever UpdatedOn the mapper produced.
            receiverData.UpdatedOn = DateTime.UtcNow;

            _persistorService.UpdateBrokerHubReceiver(receiverId, receiverData);
            return Task.FromResult("Success. Receiver updated successfully");
        }
        catch (Exception ex)
        {
            // Every exception, including a missing Id, becomes a message starting with Unable to
            // update receiver, so callers tell success from failure by the text.
            return Task.FromResult("Unable to update receiver: " + ex.Message);
        }
    }
}
