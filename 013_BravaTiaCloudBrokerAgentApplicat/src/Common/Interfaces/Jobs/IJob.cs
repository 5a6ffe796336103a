/*
 * Single-method contract for a unit of work run asynchronously.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;

public interface IJob
{
    Task ExecuteAsync();
}
