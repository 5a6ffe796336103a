/*
 * Async license scan for one converted credential that returns a Server; the user id and password
 * are optional and default to empty strings.
 */
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IPluginLicScannerWorker
{
    Task<Server> GetServerLicenseDataAsync(CredentialsConvertedDto credential, string userId = "",
        string password = "");
}
