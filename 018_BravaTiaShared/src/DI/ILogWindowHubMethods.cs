/*
 * Hub calls that refresh the connected agents and push a log string, both scoped by user and
 * customer id.
 */
using System.Threading.Tasks;

namespace BravaTia.Shared.DI;

public interface ILogWindowHubMethods
{
    Task UpdateConnectedAgents(string username, string customerId);
    Task ShowLog(string log, string username, string customerId, string hostName);
}
