using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Service.Authorization;

namespace BravaTia.Ldap.Service.Controllers.JalderenApi;

/// <summary>
/// Every endpoint here sits under the service authorization attribute, so the license manager has
/// to pass it before any migration data is written or wiped.
/// </summary>
[LdapServiceAuthorization]
public class MigrationController : BaseController
{

    private readonly ILdapServiceConfigWorker _configWorker;
    private readonly IJalderenMigrationWorker _migrationWorker;

    public MigrationController(ILdapServiceConfigWorker configWorker, IJalderenMigrationWorker migrationWorker)
    {
        _configWorker = configWorker;
        _migrationWorker = migrationWorker;
    }

    /// <summary>
    /// Gets the current config.
    /// </summary>
    [HttpGet]
    [Route("api/jalderen/migration/config")]
    public LdapServiceConfigResponse GetConfig()
    {
        // Passing true asks the config worker for its current config with that flag set; the
        // response goes back as it is.
        return _configWorker.GetCurrentConfig(true);
    }

    /// <summary>
    /// Saves the domain.
    /// </summary>
    /// <param name="domain">The domain.</param>
    [HttpPost]
    [Route("api/jalderen/migration/domain")]
    public async Task<BaseResponse> SaveDomain(LdapDomain domain)
    {
        return await _migrationWorker.SaveDomain(domain);
    }

    /// <summary>
    /// Saves the synchronize def.
    /// </summary>
    /// <param name="sync">The synchronize definition</param>
    [HttpPost]
    [Route("api/jalderen/migration/syncDef")]
    public async Task<BaseResponse> SaveSyncDef(SyncDef sync)
    {
        return await _migrationWorker.SaveSyncDef(sync);
    }

    /// <summary>
    /// Saves the ldap entity.
    /// </summary>
    /// <param name="entity">The entity.</param>
    [HttpPost]
    [Route("api/jalderen/migration/entity")]
    public async Task<BaseResponse> SaveEntity(LdapEntity entity)
    {
        return await _migrationWorker.SaveEntity(entity);
    }

    /// <summary>
    /// Saves the ldap entities.
    /// </summary>
    /// <param name="entities">The entities list.</param>
    [HttpPost]
    [Route("api/jalderen/migration/entities")]
    public async Task<object> SaveEntities(List<LdapEntity> entities)
    {
        // Unlike the single-item saves, this returns object, so the response shape is whatever the
        // worker hands back for the list.
        return await _migrationWorker.SaveEntitiesList(entities);
    }

    /// <summary>
    /// Saves the ldap sync entity.
    /// </summary>
    /// <param name="syncEntity">The sync entity.</param>
    [HttpPost]
    [Route("api/jalderen/migration/syncEntity")]
    public async Task<BaseResponse> SaveSyncEntity(LdapSyncEntity syncEntity)
    {
        return await _migrationWorker.SaveSyncEntity(syncEntity);
    }

    /// <summary>
    /// Saves the ldap sync entities.
    /// </summary>
    /// <param name="syncEntities">The sync entities list.</param>
    [HttpPost]
    [Route("api/jalderen/migration/syncEntities")]
    public async Task<BaseResponse> SaveSyncEntities(List<LdapSyncEntity> syncEntities)
    {
        return await _migrationWorker.SaveSyncEntitiesList(syncEntities);
    }

    /// <summary>
    /// Deletes all migration data.
    /// </summary>
    [HttpPatch]
    [Route("api/jalderen/migration/clean")]
    public async Task<BaseResponse> CleanAllMigrationData()
    {
        // This is a PATCH with no body, so a retried or repeated call reaches the worker's clean
        // step again.
        return await _migrationWorker.CleanAllMigrationData();
    }

    /// <summary>
    /// Marks the migration as complete.
    /// </summary>
    [HttpPatch]
    [Route("api/jalderen/migration/complete")]
    public async Task<BaseResponse> SetMigrationComplete()
    {
        // Completion is a separate call with no body, so the saves above can be sent in any number
        // of batches before it.
        return await _migrationWorker.SetMigrationComplete();
    }
}
