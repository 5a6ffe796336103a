/*
 * Worker contract that fetches broker commands and sends a response for one stored Command, both
 * async and cancellable.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface ICommandsWorker
{
    Task GetBrokersCommands(CancellationToken cancellationToken);
    Task SendResponseCommand(Command request, CancellationToken cancellationToken);
}
