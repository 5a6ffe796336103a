/*
 * Sits between callers and IDalEntity for LDAP entities and their sync entities. It URL-decodes
 * incoming paths and ids, loads stored records, copies request fields onto them, and saves them
 * one at a time or in batches. Most public methods catch exceptions, log them, and return an empty
 * or error-filled response instead of throwing. Entities it returns have their linked collections
 * set to null. Batch updates with more than 1000 requests load every sync entity once and match by
 * path in memory rather than querying once per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;
using System.Web;
using BravaTia.Ldap.Models.Interface;

namespace BravaTia.Ldap.Service.Workers
{
	public class JalderenEntityWorker: BaseWorker, IJalderenEntityWorker
	{
		private readonly IDalEntity _dalEntity;
		/// <summary>
		/// Request count above which UpdateEntitiesList loads all sync entities in one query. With
		/// 1001 requests it does one bulk load; with exactly 1000 it still looks up each path
		/// separately.
		/// </summary>
		private readonly int _loadAllElementsDecider = 1000;

		public JalderenEntityWorker(ILogger<JalderenEntityWorker> logger, ILdapServiceAppConfig appConfig, IDalEntity dalEntity)
			: base(logger, appConfig)
		{
			_dalEntity = dalEntity;
		}


		public async Task<BaseResponse> GetJalderenObjectId(string ldapId)
		{
			Logger.LogDebug("GetJalderenObjectId: ldapId=" + ldapId);
			var response = new BaseResponse();
			try
			{
				// The id arrives URL-encoded, so it is decoded before the lookup; UrlDecode also
				// turns '+' into a space.
				ldapId = HttpUtility.UrlDecode(ldapId);
				response.NewObjectId = await _dalEntity.GetJalderenObjectIdByLdapUniqueId(ldapId);
			}
			catch (Exception ex)
			{
				WriteErrorResponse(response, ex, "EntityWorker::GetEntitiesAsync error");
			}
			return response;
		}

		public async Task<LdapSyncEntity> GetSyncEntityByPath(string path)
		{
			Logger.LogDebug("GetSyncEntityByPath: path=" + path);
			LdapSyncEntity retVal = null;
			try
			{
				path = HttpUtility.UrlDecode(path);
				retVal = await _dalEntity.GetLdapSyncEntityByPath(path);
				// Strips the parent, the children, the definition and the entity's sync list, so
				// the caller gets just this record; a null lookup result passes through unchanged.
				CleanSyncEntity(retVal);
			}
			catch (Exception ex)
			{
				// Failures are only logged, so the caller gets null here, just as when no entity
				// matches the path.
				Logger.LogError(ex, "GetSyncEntityByPath error. path=" + path);
			}
			return retVal;
		}

		public async Task<BaseResponse> SaveLdapEntity(LdapEntityDto requestEntity)
		{
			Logger.LogDebug($"SaveLdapEntity: requestEntity={requestEntity}");
			var response = new BaseResponse();
			try
			{
				// Only the five request fields are copied onto the stored record, so its other
				// stored values are kept. If the lookup yields null, the next line throws and the
				// catch turns it into an error response.
				LdapEntity ldapEntity = await _dalEntity.GetEntityById(requestEntity.Id);
                ldapEntity.BravatiaObjectId = requestEntity.BravatiaObjectId;
				ldapEntity.BravatiaObjectType = requestEntity.BravatiaObjectType;
				ldapEntity.EntityType = requestEntity.EntityType;
                ldapEntity.Name= requestEntity.Name;
                ldapEntity.ShouldBeSync = requestEntity.ShouldBeSync;
                await _dalEntity.SaveLdapEntity(ldapEntity);
			}
			catch (Exception ex)
			{
				WriteErrorResponse(response, ex, $"EntityWorker::SaveLdapEntity error.requestEntity={requestEntity}");
			}

			return response;
		}

        public async Task<BaseResponse> SaveLdapEntitiesList(List<LdapEntityDto> requestEntities)
        {
	        var response = new BaseResponse();
	        // An empty list returns a blank response without touching storage. It also keeps
	        // First() and Last() in the log line from throwing.
	        if (requestEntities.Count == 0)
		        return response;
	        Logger.LogDebug($"SaveLdapEntitiesList Started: requestEntities count = {requestEntities.Count}; from {requestEntities.First().Name} to {requestEntities.Last().Name}");
	        var ldapEntities = new List<LdapEntity>();
	        try
	        {
		        foreach (LdapEntityDto requestEntity in requestEntities)
		        {
			        // Each request has its own try, so one failed lookup is logged and skipped
			        // while the rest still go into the batch.
			        try
			        {
				        LdapEntity dEntity = await _dalEntity.GetEntityById(requestEntity.Id);
				        // Ids with no stored entity are left out of the batch without an error.
				        if (dEntity != null)
				        {
					        dEntity.BravatiaObjectId = requestEntity.BravatiaObjectId;
					        dEntity.BravatiaObjectType = requestEntity.BravatiaObjectType;
					        dEntity.EntityType = requestEntity.EntityType;
					        // Unlike SaveLdapEntity, this path also stamps LastSyncDate with the
					        // current UTC time.
					        dEntity.LastSyncDate = DateTime.UtcNow;
					        dEntity.Name = requestEntity.Name;
					        dEntity.ShouldBeSync = requestEntity.ShouldBeSync;
					        ldapEntities.Add(dEntity);
				        }
			        }
			        catch (Exception ex)
			        {
				        Logger.LogError($"JalderenEntityWorker::SaveLdapEntity error.requestEntity={requestEntity}", ex);
			        }
		        }

		        // A single batch save covers every collected entity, and it runs even when none
		        // were collected. The log after it counts saved entities, not requests: 10
		        // requests with 2 unknown ids logs 8.
		        await _dalEntity.SaveLdapEntitiesBatch(ldapEntities);
		        Logger.LogDebug($"SaveLdapEntitiesList Finished: requestEntities count = {ldapEntities.Count}");
	        }
	        catch (Exception ex)
	        {
		        WriteErrorResponse(response, ex, $"JalderenEntityWorker::SaveLdapEntitiesList error. requestEntities count = {requestEntities.Count}");
	        }

	        return response;
        }

		public async Task<LdapEntity> GetEntityById(int entityId)
		{
			Logger.LogDebug($"GetEntityById: entityId={entityId}");
			LdapEntity entity = null;
			try
			{
				entity = await _dalEntity.GetEntityById(entityId);
				// Clears the sync list before returning. A null lookup result makes this line
				// throw, which is logged, and the method then returns null.
				entity.SyncEntities = null;
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, $"Error GetEntityById. entityId={entityId}");
			}
			return entity;
		}

		public async Task<GenericResponse> UpdateEntity(UpdateEntityRequest request)
		{
			Logger.LogDebug($"UpdateEntity: request={request}");
			var response = new GenericResponse();
			try
			{
				// A new value of '0' means the linked object was deleted: the entity's object id
				// is cleared but the entity stays. If that reset throws, it rethrows, so
				// UpdateRelationBuilt is skipped and the response carries the error.
				if (request.NewVal == '0') 
				{
					//Удалился BravaTia объект, пока не удаляем из базы
					if (request.EntityId != null)
					{
						await ResetBravaTiaObjectIdInLdapEntity((int)request.EntityId);
					}
				}
				// BoolVal is the data layer's result, or false when that call threw, since
				// UpdateRelationBuilt logs the error and returns false.
				response.BoolVal =  await UpdateRelationBuilt(request.EntityPath, request.NewVal);
			}
			catch (Exception ex)
			{
				CreateErrorResponse(response, ex, $"UpdateEntity error.request data=>{request}");
			}

			return response;
		}

		public async Task<GenericResponse> UpdateEntitiesList(List<UpdateEntityRequest> requests)
        {
			var response = new GenericResponse();
			if (requests.Count == 0)
				return response;
            Logger.LogDebug($"UpdateEntitiesList Started: requests count = {requests.Count}; from {requests.First().EntityPath} to {requests.Last().EntityPath}");
			var ldapSyncEntities = new List<LdapSyncEntity>();
			try
			{
				var loadAllSyncEntities = false;
				var dbSyncEntities = new List<LdapSyncEntity>();
				// For example, 1500 requests trigger one load of all sync entities, while 500
				// requests cause 500 single-path queries.
				if (requests.Count > _loadAllElementsDecider)
				{
					loadAllSyncEntities = true;
					var result =await _dalEntity.GetLdapSyncEntities();
					dbSyncEntities = result.ToList();

				}
				
				foreach (var request in requests)
				{
					try
					{
						if (request.NewVal == '0')
						{
							//Удалился BravaTia объект, пока не удаляем из базы
							if (request.EntityId != null)
							{
								// A reset failure rethrows into the per-request catch, so this
								// request's relation value is not updated.
								await ResetBravaTiaObjectIdInLdapEntity((int) request.EntityId);
							}
						}

						var path = HttpUtility.UrlDecode(request.EntityPath);
						var newVal = request.NewVal;
						LdapSyncEntity se = null;
						if (loadAllSyncEntities)
						{
							// Matches the decoded path in memory; if several records share a path,
							// the first one wins.
							se = dbSyncEntities.FirstOrDefault(d => d.Path == path);
						}
						else
						{
							se = await _dalEntity.GetLdapSyncEntityByPath(path);
						}

						if (se != null)
						{
							//RelationBuiltInBravaTia повтреяется иногда, надо проверить и записать только если изменилось значение
							var shouldUpdate = (newVal != se.RelationBuiltInBravaTia);
							se.RelationBuiltInBravaTia = newVal;
							se.LastSyncDate = DateTime.UtcNow;
							if (shouldUpdate)
								ldapSyncEntities.Add(se);
						}
					}
					catch (Exception ex)
					{
						Logger.LogError($"JalderenEntityWorker::UpdateEntitiesList error. request={request}", ex);
					}
				}
				// All changed sync entities are written in one batch call after the loop.
				await _dalEntity.SaveLdapSyncEntitiesBatch(ldapSyncEntities);
				Logger.LogDebug($"UpdateEntitiesList Finished: requests count = {ldapSyncEntities.Count}");
			}
			catch (Exception ex)
			{
				CreateErrorResponse(response, ex, $"UpdateEntitiesList error. requests count=>{requests.Count}");
			}

			return response;
		}

		public async Task<GenericResponse> DeleteEntitiesByJalderenObjectId(int jalderenObjectId)
		{
			Logger.LogDebug($"DeleteEntities: jalderenObjectId={jalderenObjectId}");
			var response = new GenericResponse();
			try
			{
				await _dalEntity.DeleteEntitiesByJalderenObjectId(jalderenObjectId);
			}
			catch (Exception ex)
			{
				CreateErrorResponse(response,ex, "DeleteEntitiesAsync error. delete list = {strDeleteList", "Error delete entities");
			}

			return response;
		}

		public async Task<List<int>> GetGroupIdsInDef(int entityId, int syncDefId)
		{
			Logger.LogDebug($"GetGroupIdsInDef: entityId={entityId}, syncDefId={syncDefId}");
			var response = new List<int>();
			try
			{
				// On error an empty list is returned, which looks the same to the caller as having
				// no groups.
				response = await _dalEntity.GetGroupIdsInDef(entityId, syncDefId);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, $"GetGroupIdsInDef error. entityId={entityId}, syncDefId={syncDefId}");
			}
			return response;
		}

		public async Task<List<LdapEntity>> GetLdapEntitiesBatchForJalderen()
		{
			Logger.LogDebug("GetLdapEntities start");
			var response = new List<LdapEntity>();
			try
			{
				var dbEntities = await _dalEntity.GetLdapEntities();
				// The Select changes each entity in place, clearing its sync list before it is
				// returned.
				response = dbEntities
					.Select(ent => { ent.SyncEntities = null; return ent; })
					.ToList();
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "GetLdapEntities error.");
			}
			return response;
		}

		private static void CleanSyncEntity(LdapSyncEntity se)
        {
			if (se == null)
				return;
			se.ChildSyncEntities = null;
			se.ParentLdapSyncEntity = null;
			if (se.Entity != null)
				se.Entity.SyncEntities = null;
			se.LdapSyncDef = null;
        }

        private async Task ResetBravaTiaObjectIdInLdapEntity(int entityId)
		{
			try
			{
				LdapEntity ldapEntity = await _dalEntity.GetEntityById(entityId);
				//Удалился BravaTia объект, пока не удаляем из базы
				ldapEntity.BravatiaObjectId = null;
				await _dalEntity.SaveLdapEntity(ldapEntity);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, $"ResetBravaTiaObjectIdInLdapEntity error. entityId={entityId}");
				// Rethrowing lets UpdateEntity and UpdateEntitiesList see the failure and skip the
				// relation update that follows the reset.
				throw;
			}
		}

		private async Task<bool> UpdateRelationBuilt(string path, char newVal)
		{
			try
			{
				// Decoding happens here, so callers pass the raw encoded path.
				path = HttpUtility.UrlDecode(path);
				return await _dalEntity.UpdateRelationBuilt(path, newVal);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, $"UpdateRelationBuilt error. path={path}, newVal={newVal}");
			}
			return false;
		}
	}
}
