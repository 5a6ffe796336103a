using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

public interface IPersistorIntegrationService
{
    void Initialize(string dbFileName);

    /// <summary>
    /// The return is nullable, so an absent id is reported as null.
    /// </summary>
    Integration? GetIntegrationById(int id);

    void AddIntegration(Integration integration);

    void UpdateIntegrationById(int id, Integration integration);

    /// <summary>
    /// Updates only the LastRun timestamp of an integration.
    /// This is a lightweight update intended to be called by the extraction job
    /// at the end of each cycle, without reading or recreating the full document.
    /// </summary>
    /// <param name="id">The integration id.</param>
    /// <param name="lastRun">The timestamp of the last extraction run.</param>
    void UpdateIntegrationLastRun(int id, DateTime lastRun);

    bool DeleteIntegrationById(int id);

    int DeleteAllIntegrations();

    List<Integration> GetAllIntegrations();

    /// <summary>
    /// These are existence checks, by id or by name, that return no document.
    /// </summary>
    bool IsIntegrationPresentById(int id);

    bool IsIntegrationPresentByName(string name);

    /// <summary>
    /// These are narrow updates of one field each, like UpdateIntegrationLastRun.
    /// </summary>
    void UpdateIntegrationExecutionCount(int id);
    void UpdateIntegrationError(int id, string message);
}
