/*
 * License scan variant that returns a Server together with a pair of lists, LAC data as untyped
 * objects and expiration data as strings; it also takes an account URL, and all optional strings
 * default to empty.
 */
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;

public interface IPluginLicScannerWithLACWorker
{
    Task<(Server server, (List<object> lacData, List<string> expirationData) data)> GetServerLicenseDataAsync(
        CredentialsConvertedDto credential, string userId = "",
        string password = "", string accountUrl = "");
}
