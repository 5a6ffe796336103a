/*
 * Contract for integration records: list them, add or update one and get back an Integration, or
 * delete by id with a bool result. It also reports whether developer mode is on.
 */
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices;

public interface IIntegrationService
{
    Task<bool> IsDeveloperMode();

    Task<List<Integration>> GetIntegrations();

    Task<Integration> AddIntegration(Integration integration);

    Task<Integration> UpdateIntegration(Integration integration);

    Task<bool> DeleteIntegration(int Id);
}
