/*
 * Declares asynchronous saves for migration data, covering domains, sync definitions, entities and
 * sync-entity links. It also declares calls that clear all migration data and mark the migration
 * complete.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.AgentWorkers;

public interface IJalderenMigrationWorker
{
    Task<BaseResponse> CleanAllMigrationData();
    Task<BaseResponse> SetMigrationComplete();
    Task<BaseResponse> SaveDomain(LdapDomain domain);
    Task<BaseResponse> SaveSyncDef(SyncDef sync);
    Task<BaseResponse> SaveEntity(LdapEntity entity);
    /// <summary>
    /// Unlike its neighbours, this returns Task&lt;object&gt; rather than BaseResponse, so callers
    /// must inspect the runtime type of the result.
    /// </summary>
    Task<object> SaveEntitiesList(List<LdapEntity> entities);
    Task<BaseResponse> SaveSyncEntity(LdapSyncEntity syncEntity);
    Task<BaseResponse> SaveSyncEntitiesList(List<LdapSyncEntity> syncEntities);
}
