using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.AgentApi;

/// <summary>
/// The agent-facing entity endpoints share the service authorization with the rest of the API.
/// </summary>
[LdapServiceAuthorization]
public class AgentEntityController : BaseController
{
    private readonly IScanResultWorker _scanResultWorker;
    private readonly IEntityWorker _entityWorker;

    public AgentEntityController(IScanResultWorker scanResultWorker, IEntityWorker entityWorker)
    {
        _scanResultWorker = scanResultWorker;
        _entityWorker = entityWorker;
    }

    /// <summary>
    /// Gets the changed entities asynchronous.
    /// </summary>
    [HttpGet]
    [Route("api/agent/entity/changed")]
    public async Task<ChangedEntityResponse> GetChangedEntitiesAsync() => await _entityWorker.GetChangedEntitiesAsync();

    /// <summary>
    /// Saves the scan result and its entities.
    /// </summary>
    /// <param name="jobId">The job identifier.</param>
    /// <param name="chunkNumber">The chunk number.</param>
    [HttpPost]
    [Route("api/agent/entity/{jobId}/{chunkNumber}")]
    public async Task<BaseResponse> SaveEntityAsync(int jobId, int chunkNumber) =>
        await _scanResultWorker.ProcessSaveScanResultAsync(Response.HttpContext.Request, jobId, chunkNumber);
    
    /// <summary>
    /// Gets the missing entities chunks.
    /// </summary>
    /// <param name="jobId">The job identifier.</param>
    [HttpGet]
    [Route("api/agent/entity/{jobId}/missingChunks")]
    public async Task<MissingChunksResponse> GetMissingChunksAsync(int jobId) => 
        await _scanResultWorker.GetMissingChunksAsync(jobId);
}
