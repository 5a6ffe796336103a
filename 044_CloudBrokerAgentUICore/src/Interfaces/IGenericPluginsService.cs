/*
 * Contract for fetching detailed plugin descriptions and the local storage path.
 */
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface IGenericPluginsService
{
    Task<List<PluginDetailedDto>> GetGenericPluginDetails();
    Task<string> GetLocalStoragePathDetails();
}
