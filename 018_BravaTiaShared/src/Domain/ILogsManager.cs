/*
 * Reads an agent's minimum log level, by user and host name, as a string.
 */
using System.Threading.Tasks;

namespace BravaTia.Shared.Domain;

public interface ILogsManager
{
    Task<ServiceResult<string>> GetAgentMinimumLogLevel(string username, string hostName);
}
