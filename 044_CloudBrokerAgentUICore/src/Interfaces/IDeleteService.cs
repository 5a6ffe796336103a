/*
 * Contract for deleting by plugin name, returning a string result.
 */
namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IDeleteService
{
    Task<string> Delete(string plugin);
}
