/*
 * Contract returning converted credential data for a plugin name, asynchronously.
 */
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface ITroubleshootService
{
    Task<CredentialsConvertedDto> TroubleshootAsync(string plugin);
}
