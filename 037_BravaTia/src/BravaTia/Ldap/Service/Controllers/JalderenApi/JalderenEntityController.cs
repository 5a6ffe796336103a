using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.JalderenApi;

/// <summary>
/// All lookups, updates and deletes of entities by the license manager go through the service
/// authorization attribute.
/// </summary>
[LdapServiceAuthorization]
public class JalderenEntityController : BaseController
{

    private readonly IJalderenEntityWorker _worker;


    public JalderenEntityController(IJalderenEntityWorker worker)
    {
        _worker = worker;
    }

    /// <summary>
    /// Gets the jalderen object id by ldap identifier.
    /// </summary>
    /// <param name="ldapUniqueId">The LDAP unique id.</param>
    [HttpGet]
    [Route("api/jalderen/entities/{ldapUniqueId}/bravaTiaObjectId")]
    public async Task<BaseResponse> GetJalderenObjectIdByLdapId(string ldapUniqueId)
        => await _worker.GetJalderenObjectId(ldapUniqueId);


    /// <summary>
    /// Gets the LDAP entities.
    /// </summary>
    [HttpGet]
    [Route("api/jalderen/entities")]
    public async Task<List<LdapEntity>> GetLdapEntities() => await _worker.GetLdapEntitiesBatchForJalderen();

    /// <summary>
    /// Gets the LDAP sync entity by path.
    /// </summary>
    /// <param name="path">The path.</param>
    [HttpGet]
    [Route("api/jalderen/entities/{path}/ldapSyncEntity")]
    public async Task<LdapSyncEntity> GetSyncEntityByPath(string path) => await _worker.GetSyncEntityByPath(path);

    /// <summary>
    /// Saves the LDAP entity.
    /// </summary>
    /// <param name="entity">The entity.</param>
    [HttpPost]
    [Route("api/jalderen/entities/save")]
    public async Task<BaseResponse> SaveLdapEntity([FromBody] LdapEntityDto entity) =>
        await _worker.SaveLdapEntity(entity);

    /// <summary>
    /// Saves the LDAP entities list.
    /// </summary>
    /// <param name="entities">The entities.</param>
    [HttpPost]
    [Route("api/jalderen/entities/list/save")]
    public async Task<BaseResponse> SaveLdapEntitiesList([FromBody] List<LdapEntityDto> entities) =>
        await _worker.SaveLdapEntitiesList(entities);

    /// <summary>
    /// Gets the LDAP entity by identifier.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    [HttpGet]
    [Route("api/jalderen/entities/{entityId:int}")]
    public async Task<LdapEntity?> GetLdapEntityById(int entityId) => await _worker.GetEntityById(entityId);

    /// <summary>
    /// Updates the entity.
    /// </summary>
    /// <param name="request">The request.</param>
    [HttpPatch]
    [Route("api/jalderen/entities/update")]
    public async Task<GenericResponse> UpdateEntity(UpdateEntityRequest request) =>
        await _worker.UpdateEntity(request);

    /// <summary>
    /// Updates the entities list.
    /// </summary>
    /// <param name="requests">The requests list.</param>
    [HttpPatch]
    [Route("api/jalderen/entities/list/update")]
    public async Task<GenericResponse> UpdateEntitiesList(List<UpdateEntityRequest> requests) =>
        await _worker.UpdateEntitiesList(requests);
    
    /// <summary>
    /// Gets the group identifiers of the entity within the requested SyncDef.
    /// </summary>
    /// <param name="entityId">The entity identifier.</param>
    /// <param name="syncDefId">The synchronize definition identifier.</param>
    [HttpGet]
    [Route("api/jalderen/entities/{entityId:int}/syncDef/{syncDefId:int}/groups")]
    public async Task<List<int>> GetGroupIdsInDef(int entityId, int syncDefId) =>
        await _worker.GetGroupIdsInDef(entityId, syncDefId);

    /// <summary>
    /// Deletes the LDAP entities by BravaTia object id.
    /// </summary>
    /// <param name="jalderenObjectId">The BravaTia object identifier.</param>
    [HttpDelete]
    [Route("api/jalderen/entities/jalderenObjectId/{jalderenObjectId:int}")]
    public async Task<GenericResponse> DeleteEntitiesByJalderenObjectIdAsync(int jalderenObjectId) => 
        await _worker.DeleteEntitiesByJalderenObjectId(jalderenObjectId);
}
