/*
 * Writes migration data (domains, sync definitions, LDAP entities and sync entities) into the
 * database and finishes the migration. Domains and sync definitions are inserted only when no row
 * with the same name exists, and NewObjectId carries the existing or new id. Entities are inserted
 * directly and fall back to an already stored row when the insert fails. SetMigrationComplete
 * clears the required-migration flag and then removes entities whose LdapUniqueId repeats,
 * ignoring case. Each public method catches its own exceptions and reports them in the object it
 * returns.
 */
using BravaTia.Ldap.Models.Interface.AgentWorkers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using Newtonsoft.Json;
using BravaTia.ApiModels.Common.Response;
using BravaTia.ApiModels.Ldap;

namespace BravaTia.Ldap.Service.Workers
{
	public class JalderenMigrationWorker : BaseWorker, IJalderenMigrationWorker
	{
		private readonly IDalDomains _dalDomains;
		private readonly IDalSyncDef _dalSyncDef;
		private readonly IDalEntity _dalEntity;
		private readonly ILdapServiceConfigWorker _configWorker;

		public JalderenMigrationWorker(ILogger<JalderenMigrationWorker> logger, ILdapServiceAppConfig appConfig,
			IDalDomains dalDomains, IDalSyncDef dalSyncDef, IDalEntity dalEntity, ILdapServiceConfigWorker configWorker)
			: base(logger, appConfig)
		{
			_dalDomains = dalDomains;
			_dalSyncDef = dalSyncDef;
			_dalEntity = dalEntity;
			_configWorker = configWorker;
		}

		/// <summary>
		/// Deletes entities first, then sync definitions, then domains. An exception stops the
		/// remaining deletions, and this method does not restore rows that were already removed.
		/// </summary>
		public async Task<BaseResponse> CleanAllMigrationData()
		{
			var response = new BaseResponse();
			try
			{
				Logger.LogInformation("CleanAllMigrationData start");
				await _dalEntity.DeleteAllLdapEntities();
				await _dalSyncDef.DeleteAllSyncDef();
				await _dalDomains.DeleteAllDomainsAsync();
				Logger.LogInformation("CleanAllMigrationData finish");
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, "Error CleanAllMigrationData", "");
			}

			return response;
		}

		public async Task<BaseResponse> SetMigrationComplete()
		{
			Logger.LogInformation("SetMigrationComplete start");
			var response = new BaseResponse();

			try
			{
				// The flag is cleared before the cleanup runs. CleanUpDuplicatedEntities logs and
				// swallows its own errors, so a failed cleanup still gives a successful response.
				await _configWorker.SaveRequiredJalderenMigration(false);
				await CleanUpDuplicatedEntities();
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, "SetMigrationComplete error", "");
			}

			return response;
		}

		/// <summary>
		/// Method to determine duplicating entries and remove the earliest in DB.
		/// There could be situation when wrong Dn has been acquired for the user in case JALDEREN crashed
		/// and required a restart in the middle of syncing process. In that case Dn of organizational
		/// unit could be resolved with a delay and could block the assignment of Dn to those users,
		/// which are continuing processing and storing in DB when data is not valid yet.
		/// Those users should get the earliest entry removed, because they will newly assigned after service
		/// restart and data will be resolved in right order.
		/// </summary>
		private async Task CleanUpDuplicatedEntities()
		{
			try
			{
				var entities = await _dalEntity.GetLdapEntities();

				// Grouping ignores case, so "CN=A" and "cn=a" fall together. Only groups with two
				// or more rows are kept, and each remembers its highest Id.
				var groups = entities.GroupBy(e => e.LdapUniqueId.ToLower())
					.Where(g => g.Count() > 1)
					.Select(g => new { Dn = g.Key, Count = g.Count(), maxId = g.Max(e => e.Id) })
					.OrderBy(e => e.Dn);

				// Example: rows (CN=A, Id 3), (cn=a, Id 7) and (cn=b, Id 5) give one group cn=a
				// with maxId 7. Id 3 is selected for removal, Id 7 stays, and Id 5 is untouched
				// because cn=b is not repeated.
				var result = entities.Where(e => groups.Any(g => g.Dn == e.LdapUniqueId.ToLower()))
					.Where(e => !groups.Any(g => g.maxId == e.Id))
					.ToList();

				// Each removed row appears in the log text as " CN=A (3);". An empty result logs
				// only the prefix.
				var res = result.Aggregate("", (current, entity) => current + $" {entity.LdapUniqueId} ({entity.Id});");

				Logger.LogInformation("Duplicated entities for removing (Dn,Id): " + res);

				await _dalEntity.DeleteEntities(result);
			}
			catch (Exception e)
			{
				Logger.LogError(e, "Error while trying to clean up duplicated entities");
			}
		}

		public async Task<BaseResponse> SaveDomain(LdapDomain domain)
		{
			var response = new BaseResponse();
			try
			{
				var dbDomain = await _dalDomains.GetDomainByName(domain.DomainName);

				// AddNewDomainAsync runs only when no domain with this name was found, so repeated
				// calls with the same name return the same id.
				response.NewObjectId = dbDomain?.DomainId ?? await _dalDomains.AddNewDomainAsync(domain);
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, $"SaveDomain error. domain={domain}", "");
			}

			return response;
		}

		public async Task<BaseResponse> SaveSyncDef(SyncDef sync)
		{
			var response = new BaseResponse();
			try
			{
				var dbSyncDef = await _dalSyncDef.GetSyncDefByName(sync.Name);

				// The Cycle is stored as JSON text on the passed object, even when an existing
				// definition is found and nothing is inserted.
				var syncCycleJson = JsonConvert.SerializeObject(sync.Cycle);
				sync.SyncCycleJson = syncCycleJson;

				response.NewObjectId = dbSyncDef?.SyncDefId ?? await _dalSyncDef.AddNewSyncDef(sync);
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, $"SaveSyncDef error. sync={sync}", "");
			}

			return response;
		}

		public async Task<BaseResponse> SaveEntity(LdapEntity entity)
		{
			var response = new BaseResponse();
			try
			{
				// Any WhenChanged value set by the caller is overwritten with the current UTC
				// time.
				entity.WhenChanged = DateTime.UtcNow;
				response.NewObjectId = await _dalEntity.AddNewLdapEntity(entity);
			}
			catch (Exception e)
			{
				// If the insert fails but a row with this LdapUniqueId exists, its Id is returned
				// with no error. The error is written only when no such row is found.
				var dbEntity = await _dalEntity.GetEntityByLdapUniqueId(entity.LdapUniqueId);
				if (dbEntity != null)
				{
					response.NewObjectId = dbEntity.Id;
					return response;
				}


				WriteErrorResponse(response, e, $"SaveEntity error. entity={entity}", "");
			}

			return response;
		}

		public async Task<object> SaveEntitiesList(List<LdapEntity> entities)
		{
			var entitiesResponse = new SaveLdapEntitiesResponse();
			var list = new Dictionary<string, int>();
			try
			{
				entities.ForEach(x => x.WhenChanged = DateTime.UtcNow);
				var result = await _dalEntity.AddNewLdapEntitiesList(entities);

				// The n-th input entity is paired with the n-th returned id, and Zip stops at
				// whichever sequence is shorter. When an LdapUniqueId repeats in the input, only
				// its first id enters the map.
				foreach (var entity in entities.Zip(result, (a, b) => new KeyValuePair<string, int>(a.LdapUniqueId, b)))
				{
					if (!list.ContainsKey(entity.Key))
					{
						list.Add(entity.Key, entity.Value);
					}
				}

				entitiesResponse.EntitiesMap = list;
				return entitiesResponse;
			}
			catch (Exception e)
			{
				var error = new BravaTia.ApiModels.Common.Response.ErrorResponse();

				// On failure the caller gets an ErrorResponse instead of the map. One batch error
				// is written for each entity already stored under a submitted LdapUniqueId, and
				// its message shows the stored entity.
				var dbEntity = await _dalEntity.GetEntitiesByLdapUniqueIds(entities.Select(x => x.LdapUniqueId).ToList());
				foreach (var entity in dbEntity)
				{
					WriteBatchErrorResponse(error, e, $"SaveEntities error. entity={entity}", "");
				}

				return error;
			}
		}

		public async Task<BaseResponse> SaveSyncEntity(LdapSyncEntity syncEntity)
		{
			var response = new BaseResponse();
			try
			{
				await _dalEntity.SaveLdapSyncEntity(syncEntity);
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, $"SaveSyncEntity error. syncEntity={syncEntity}", "");
			}

			return response;
		}

		public async Task<BaseResponse> SaveSyncEntitiesList(List<LdapSyncEntity> syncEntities)
		{
			var response = new BaseResponse();
			try
			{
				await _dalEntity.SaveLdapSyncEntitiesList(syncEntities);
			}
			catch (Exception e)
			{
				WriteErrorResponse(response, e, "SaveEntities error.", "");
			}

			return response;
		}
	}
}
