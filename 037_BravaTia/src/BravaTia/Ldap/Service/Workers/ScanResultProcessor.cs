/*
 * Reconciles an LDAP scan result for one sync definition against the entities and sync entities
 * stored in the database. SaveStructureAsync first fixes up the incoming entities in place: email,
 * a default WhenChanged and the sync definition. It then loads the stored rows into fields and
 * works out the new, changed and deleted sets. It saves entities before sync entities and returns
 * a SyncStructureResult of DTOs. Every step shares this per-call state through instance fields, so
 * the private methods depend on the order SaveStructureAsync calls them in, and one instance
 * handles one scan at a time. On any failure it reverts the job and removes the rows this run may
 * have added, then rethrows.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Common.Comparers;
using BravaTia.Ldap.Common.Helpers;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.SyncDefinition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Service.Workers
{
	public class ScanResultProcessor : IScanResultProcessor
	{
		private readonly IDalEntity _dalEntity;
		private readonly IDalScanResult _dalScanResult;
		private readonly IDalSyncJob _dalSyncJob;
		private readonly INotificationWorker _notificationWorker;
		private readonly ILogger<ScanResultProcessor> _logger;
		private readonly ILdapServiceAppConfig _appConfig;
		private readonly ILdapServiceRequestSettings _requestSettings;

		/// <summary>
		/// Filled only by SaveStructureAsync, with keys compared ignoring case; read by the change,
		/// revert and fill steps.
		/// </summary>
		private Dictionary<string, LdapEntity> _dbEntities; // dict<LdapUniqueId, Entity>

		/// <summary>
		/// Each comparer sets the equality used by the Except, Intersect and Contains calls below,
		/// and so decides what counts as new, changed or unchanged.
		/// </summary>
		private readonly LdapSyncEntityKeyComparer _syncEntityKeyComparer = new LdapSyncEntityKeyComparer();
		private readonly LdapEntitiyDataComparer _entityDataComparer = new LdapEntitiyDataComparer();
		private readonly LdapEntityKeyComparer _entityKeyComparer = new LdapEntityKeyComparer();
		private readonly LdapEntityShouldBeSyncComparer _ldapEntityShouldBeSyncComparer = new LdapEntityShouldBeSyncComparer();
		private readonly LdapSyncEntityShouldBeSyncComparer _ldapSyncEntityShouldBeSyncComparer = new LdapSyncEntityShouldBeSyncComparer();

		/// <summary>
		/// Assigned at the start of each public call and read by every private step.
		/// </summary>
		private SaveScanResultRequest _scanResult;

		/// <summary>
		/// Working sets for one run, each assigned at a fixed step of SaveStructureAsync and read
		/// by later steps; _deletedSyncEntities is created in ProcessDeletedEntities, so
		/// AddDeletedSyncEntitiesIfNeed and DeleteSyncEntities need that step to have run first.
		/// </summary>
		private IList<LdapSyncEntity> _dbSyncEntities;
		private IList<LdapEntity> _newEntities;
		/// <summary>
		/// Every distinct sync entity reported by the scan, flattened from all entities; Distinct
		/// here uses the type's default equality, not a key comparer.
		/// </summary>
		private IEnumerable<LdapSyncEntity> _ldapSyncEntities;
		private IList<LdapSyncEntity> _deletedSyncEntities;
		private IList<LdapSyncEntity> _newSyncEntities;
		private IList<LdapEntity> _changedEntities;
		private IList<LdapSyncEntity> _changedSyncEntities;
		private SyncStructureResult _structureResult;

		/// <summary>
		/// Matched as a substring of entry-property keys, so any key containing it counts as the
		/// email key.
		/// </summary>
		private const string _emailProperty = "mail";

		public ScanResultProcessor(ILogger<ScanResultProcessor> logger,
			ILdapServiceAppConfig appConfig,
			IDalEntity dalEntity,
			IDalScanResult dalScanResult,
			IDalSyncJob dalSyncJob,
			INotificationWorker notificationWorker,
			LdapServiceRequestSettings requestSettings)
		{
			_logger = logger;
			_dalEntity = dalEntity;
			_dalScanResult = dalScanResult;
			_dalSyncJob = dalSyncJob;
			_notificationWorker = notificationWorker;
			_appConfig = appConfig;
			_requestSettings = requestSettings;
		}

		/// <summary>
		/// odsCloudProductActivated matters only inside ProcessDeletedEntities, and only when the
		/// special activation mechanism is on.
		/// </summary>
		public async Task<SyncStructureResult> SaveStructureAsync(SaveScanResultRequest scanResult, bool odsCloudProductActivated)
		{
			_scanResult = scanResult;

			try
			{
				_logger.LogInformation($"SaveStructureAsync::Started SaveStructureAsync for job {_scanResult.Job.JobId}");
				// These steps mutate the incoming entities before any comparison, so every later
				// comparison and save sees the email, WhenChanged and sync definition already set.
				AttachEmailPropertyToEntities();
				SetWhenChanged();
				SetSyncDef();

				IList<LdapEntity> dbEntities = await _dalEntity.GetLdapEntities();
				_logger.LogInformation($"SaveStructureAsync::Got entities from DB. Job {_scanResult.Job.JobId}");

				// Keys compare ignoring case; ToDictionary throws when two stored ids differ only
				// in case, which lands in the catch and reverts the job.
				_dbEntities = dbEntities.ToDictionary(e => e.LdapUniqueId, e => e, StringComparer.OrdinalIgnoreCase);

				// Only sync entities of this sync definition are loaded, so the deletion and
				// change checks below never touch rows of other syncs.
				_dbSyncEntities = await _dalEntity.GetLdapSyncEntitiesBySyncDef(_scanResult.Sync);
				_logger.LogInformation($"SaveStructureAsync::Got sync entities from DB. Job {_scanResult.Job.JobId}");

				// An entity is new only when its unique id is absent from every stored entity,
				// ignoring case, whatever sync it belongs to.
				_newEntities = _scanResult.Result.Entities.Where(e => !_dbEntities.ContainsKey(e.LdapUniqueId)).ToList();
				_ldapSyncEntities = _scanResult.Result.Entities.SelectMany(e => e.SyncEntities).Distinct().ToArray();

				// Must come before the later steps: it creates the deleted list that
				// AddDeletedSyncEntitiesIfNeed appends to and DeleteSyncEntities reads.
				await ProcessDeletedEntities(odsCloudProductActivated);
				_logger.LogInformation($"SaveStructureAsync::ProcessDeletedEntities finished in SaveStructureAsync for job {_scanResult.Job.JobId}");
				// Only sync entities of brand-new entities count as new here; reported sync
				// entities of existing entities that are not stored are picked up by
				// MakeChangedSyncEntities and saved with ShouldBeSync '1'.
				_newSyncEntities = _newEntities.SelectMany(e => e.SyncEntities).Except(_dbSyncEntities, _syncEntityKeyComparer).ToList();
				_changedEntities = MakeChangedEntities();

				await SaveEntities();
				_logger.LogInformation($"SaveStructureAsync::SaveEntities finished in SaveStructureAsync for job {_scanResult.Job.JobId}");
				_changedSyncEntities = MakeChangedSyncEntities();
				// Appends to the list ProcessDeletedEntities started, so both kinds of removal are
				// deleted together in SaveSyncEntities.
				AddDeletedSyncEntitiesIfNeed();

				await SaveSyncEntities();
				_logger.LogInformation($"SaveStructureAsync::SaveSyncEntities finished in SaveStructureAsync for job {_scanResult.Job.JobId}");
				
				// Mapping happens after the saves, and ProcessDeletedSyncEntities then only trims
				// the returned DTO list; the rows already deleted from the database stay deleted.
				CreateSyncStructure();
				await ProcessDeletedSyncEntities();
				_logger.LogInformation($"SaveStructureAsync::Finished SaveStructureAsync for job {_scanResult.Job.JobId}");

				return _structureResult;
			}
			catch (Exception e)
			{
				string errorMessage = $"Failed to update ldap structure in DB. sync data={_scanResult.Sync}. job data={_scanResult.Job} ({_scanResult.Job.SyncDefData.Name})";
				// The revert runs before logging, and the original exception is rethrown
				// afterwards.
				await RevertSyncJobResults(errorMessage);
				_logger.LogError(e, errorMessage);
				throw;
			}
		}

		/// <summary>
		/// For each scanned entity, finds its stored sync entities (matched on entity Id) whose
		/// path the agent no longer reports, comparing lowercased, and queues those still marked
		/// '1' for deletion. Example: stored paths a/x and b/x for entity 7, agent reports only
		/// A/X, so b/x is queued.
		/// </summary>
		private void AddDeletedSyncEntitiesIfNeed()
		{
			foreach (var entity in _scanResult.Result.Entities)
			{
				var syncEntitiesFromAgent = entity.SyncEntities;
				var syncEntitiesFromDb = _dbSyncEntities.Where(s => s.Entity.Id == entity.Id);
				var rowsToDelete = syncEntitiesFromDb.Where(r => syncEntitiesFromAgent.All(a => a.Path.ToLower() != r.Path.ToLower()));
				foreach (var row in rowsToDelete)
				{
					if (row.LdapSyncDef.SyncDefId == _scanResult.Sync.SyncDefId && row.ShouldBeSync == '1')
					{
						_deletedSyncEntities.Add(row);
					}
				}
			}
		}

		/// <summary>
		/// With the DS connector each call stamps the current UTC time; otherwise it uses the sync
		/// definition's recent sync time, falling back to now when that is null.
		/// </summary>
		private DateTime GetLastSyncDate()
		{
			return _appConfig.UseDsConnector 
				? DateTime.UtcNow 
				: (_scanResult.Sync.RecentSyncUtc ?? DateTime.UtcNow);
		}

		/// <summary>
		/// Updates one stored entity by id instead of reconciling the whole scan. It stamps the
		/// sync date and email and creates sync entities only when none exist, then returns that
		/// entity as the only changed one. A failure is logged and rethrown without any revert.
		/// </summary>
		public async Task<SyncStructureResult> SaveStructureAnEntityAsync(SaveScanResultRequest scanResult, int entityId)
		{
			_scanResult = scanResult;
			
			try
			{
				AttachEmailPropertyToEntities();
				SetWhenChanged();
				SetSyncDef();

				var dbEntity = await _dalEntity.GetEntityById(entityId);
				dbEntity.LastSyncDate = GetLastSyncDate();

				// The scanned entity is matched by an exact, case-sensitive unique id; no match
				// sets the email to null.
				dbEntity.Email = _scanResult.Result.Entities.FirstOrDefault(x => x.LdapUniqueId == dbEntity.LdapUniqueId)?.Email;

				await _dalEntity.SaveLdapEntity(dbEntity);

				var syncEnt = await _dalEntity.GetLdapSyncEntityByEntityId(entityId);
				// SaveSyncEntities here is driven by _newSyncEntities; its delete and update steps
				// read _deletedSyncEntities and _changedSyncEntities, which this method does not
				// set.
				if (syncEnt == null)
				{
					foreach (var entity in scanResult.Result.Entities)
					{
						entity.SyncEntities.ForEach(s => { s.Entity = dbEntity; });

						// AddSyncEntityToSaveList keeps only members of this list, so parents
						// outside the current entity's sync entities are not saved.
						_newSyncEntities = entity.SyncEntities;
						await SaveSyncEntities();
					}

					// Read again so the row saved just above is the one stamped and returned.
					syncEnt = await _dalEntity.GetLdapSyncEntityByEntityId(entityId);
				}

				syncEnt.LastSyncDate = GetLastSyncDate();

				await _dalEntity.SaveLdapSyncEntity(syncEnt);

				List<LdapEntity> entities = new List<LdapEntity> { dbEntity };
				List<LdapSyncEntity> syncEntities = new List<LdapSyncEntity> { syncEnt };

				LdapDtoMapper ldapMapper = new LdapDtoMapper();
				List<LdapEntityDto> entityDtos = entities.Select(ldapMapper.Map).ToList();
				List<LdapSyncEntityDto> syncEntityDtos = syncEntities.Select(
					e => ldapMapper.Map(e)).ToList();


				// New and deleted lists are empty; the single entity and sync entity are reported
				// as changed.
				_structureResult = new SyncStructureResult(
										new List<LdapEntityDto>(),
										entityDtos,
										syncEntityDtos,
										new List<LdapSyncEntityDto>(),
										_scanResult.Result.EntryProperties);

				return _structureResult;
			}
			catch (Exception e)
			{
				_logger.LogError(e, $"Failed to update ldap structure for an entity in DB. sync data={_scanResult.Sync}. job data={_scanResult.Job}");
				throw;
			}
		}

		/// <summary>
		/// Marks the job failed, adds its history, notifies, and deletes the scan result and job.
		/// It then removes rows this run may have inserted: new entities and new sync entities,
		/// plus changed ones that were absent from the database load. Each list is checked with
		/// IsNullOrEmpty first, so a failure before a field was set adds nothing for it.
		/// </summary>
		private async Task RevertSyncJobResults(string errorMessage)
		{
			List<string> allEntities = new List<string>();
			List<string> allSyncEntities = new List<string>();
			var jobData = new SyncJobData
			{
				JobId = _scanResult.Job.JobId,
				Status = SyncJobStatus.Failed,
				ErrorMessage = errorMessage,
				SyncDefData = new SyncDef() { SyncDefId = _scanResult.Job.SyncDefId }
			};
			if (!_newEntities.IsNullOrEmpty())
			{
				allEntities = _newEntities.Select(e => e.LdapUniqueId).ToList();
			}
			if (!_changedEntities.IsNullOrEmpty()) {
				// Union drops duplicate ids; a changed entity whose id was not in the loaded
				// dictionary is treated as inserted by this run.
				allEntities = allEntities.Union(_changedEntities.Where(e => !_dbEntities.ContainsKey(e.LdapUniqueId)).Select(e => e.LdapUniqueId)).ToList();
			}

			if (!_newSyncEntities.IsNullOrEmpty())
			{
				allSyncEntities = _newSyncEntities.Select(s => s.Path).ToList();
			}
			if (!_changedSyncEntities.IsNullOrEmpty())
			{
				// Same rule for sync entities: a changed path with no loaded row of that path,
				// ignoring case, is removed.
				allSyncEntities = allSyncEntities.Union(_changedSyncEntities.Where(s => !_dbSyncEntities.Any(d => d.Path.Equals(s.Path, StringComparison.OrdinalIgnoreCase))).Select(s => s.Path)).ToList();
			}
			await _dalSyncJob.AddJobHistory(jobData);
			await _notificationWorker.SendFailedJobNotification(jobData);
			await _dalScanResult.DeleteScanResultByJobIdAsync(_scanResult.Job.JobId);
			await _dalSyncJob.DeleteJobByIdAsync(_scanResult.Job.JobId);

			// Sync entity rows, which point at entities, are removed before the entity rows.
			await _dalEntity.DeleteSyncEntitiesByPath(allSyncEntities);
			await _dalEntity.DeleteEntitiesByLdapUniqueId(allEntities);
		}

		/// <summary>
		/// Filters only the returned DTO list. A deletion is dropped when the same entity-parent
		/// relation exists in another sync, or when a changed sync entity has the same entity name,
		/// type and parent name. Example: user U is deleted under path p1 but reported as changed
		/// under another path with parent G, and the deleted one also had parent G, so the deletion
		/// is dropped.
		/// </summary>
		private async Task ProcessDeletedSyncEntities()
		{
			if (_structureResult.DeletedSyncEntities == null || _structureResult.DeletedSyncEntities.Count == 0)
			{
				return;
			}

			// Iterates a copy because Remove changes the list inside the loop.
			foreach (var dtoSyncEntity in _structureResult.DeletedSyncEntities.ToList())
			{
				// A root sync entity passes a null parent id.
				var relationExistsInOtherSyncs = await _dalEntity.RelationExistsInOtherSyncs(dtoSyncEntity.Entity.Id, dtoSyncEntity.Parent?.Entity.Id);

				if (relationExistsInOtherSyncs)
				{
					_logger.LogDebug($"[{_scanResult.Sync.SyncDefId},{_scanResult.Sync.Name}] relation like {dtoSyncEntity.Path} exists in other syncs, will not remove from group");
					_structureResult.DeletedSyncEntities.Remove(dtoSyncEntity);
				}
			}

			// Matching is by names and type compared exactly, not by ids; ToList again lets Remove
			// run while iterating.
			foreach (var deletedSyncEntityDto in _structureResult.DeletedSyncEntities.Where(deletedSyncEntityDto => _structureResult.ChangedSyncEntities.Any(c => c.Entity.Name == deletedSyncEntityDto.Entity.Name && c.Entity.EntityType == deletedSyncEntityDto.Entity.EntityType && c.Parent?.Entity.Name == deletedSyncEntityDto.Parent?.Entity.Name)).ToList())
			{
				_structureResult.DeletedSyncEntities.Remove(deletedSyncEntityDto);
			}
		}

		/// <summary>
		/// Queues stored sync entities of this sync that are still marked '1' and whose entity id
		/// matches a deleted id from the scan, ignoring case. It then sends their entities to
		/// OdsWorker, but only in SaaS mode with the directory worker on, and only when the special
		/// activation mechanism is off or the product is activated.
		/// </summary>
		private async Task ProcessDeletedEntities(bool odsCloudProductActivated)
		{
			_deletedSyncEntities = new List<LdapSyncEntity>();
			if (_scanResult.Result.DeletedEntities == null || _scanResult.Result.DeletedEntities.Count == 0)
			{
				return;
			}

			// find the sync entity that correspond each delted entity (note: do NOT delete them, since other syncs might need it)
			foreach (var deletedEntityPath in _scanResult.Result.DeletedEntities)
			{
				IEnumerable<LdapSyncEntity> deletedSyncEntities = _dbSyncEntities.Where(s => s.Entity.LdapUniqueId.ToLower() == deletedEntityPath.ToLower() && s.ShouldBeSync == '1');
				if (deletedSyncEntities != null)
				{
					// Repeats within one deleted id are removed with LdapSyncEntityComparer before
					// queuing.
					deletedSyncEntities = deletedSyncEntities.Distinct(new LdapSyncEntityComparer());
					_deletedSyncEntities.AddRange(deletedSyncEntities);
				}
			}

			/*
			 * Synchronization relevant only for SaaS + On-Prem + One Directory Sync Worker flow
			 */
			if (!_appConfig.SaasMode || !_appConfig.UseDirectoryWorker)
			{
				return;
			}

			if (_appConfig.UseSpecialActivationMechanism && !odsCloudProductActivated)
			{
				return;
			}

			// An entity appears once per queued sync entity, so the logged count is the number of
			// sync entities.
			var deletedEntities = _deletedSyncEntities.Select(x => x.Entity).ToList();
			if (deletedEntities.Any())
			{
				_logger.LogInformation($"Need to send deleted entities to One Directory Sync, count = {deletedEntities.Count}, Customer {_requestSettings.SaaSCustomerName}");
				OdsWorker odsWorker = new OdsWorker(_logger, _appConfig, _requestSettings.SaaSCustomerName);
				await odsWorker.SendDeletedEntitiesAsync(deletedEntities);
			}
		}

		/// <summary>
		/// Every incoming sync entity is stamped with this scan's sync definition, which
		/// FillPropertiesForSyncEntities later copies onto stored rows.
		/// </summary>
		private void SetSyncDef()
		{
			_scanResult.Result.Entities.Each(e => e.SyncEntities.Each(s => s.LdapSyncDef = _scanResult.Sync));
		}

		/// <summary>
		/// Entities without a WhenChanged get Utils.DefaultOldDate, so each incoming entity has one
		/// before comparing and saving.
		/// </summary>
		private void SetWhenChanged()
		{
			_scanResult.Result.Entities.Each(x => { if (!x.WhenChanged.HasValue) x.WhenChanged = Utils.DefaultOldDate; });
		}

		/// <summary>
		/// Changed and new sync entities are merged with Union by default equality into one list,
		/// and deleted ones are mapped separately. Because this runs after the saves, the DTOs
		/// carry the paths the save steps lowercased.
		/// </summary>
		private void CreateSyncStructure()
		{
			LdapDtoMapper ldapMapper = new LdapDtoMapper();
			List<LdapEntityDto> newEntityDtos = _newEntities.Select(ldapMapper.Map).ToList();
			List<LdapEntityDto> changedEntityDtos = _changedEntities.Select(ldapMapper.Map).ToList();
			List<LdapSyncEntityDto> changedSyncEntityDtos = _changedSyncEntities.Union(_newSyncEntities).Select(e => ldapMapper.Map(e)).ToList();
			List<LdapSyncEntityDto> deletedSyncEntityDtos = _deletedSyncEntities.Select(e => ldapMapper.Map(e)).ToList();

			_structureResult = new SyncStructureResult(
				newEntityDtos,
				changedEntityDtos,
				changedSyncEntityDtos,
				deletedSyncEntityDtos, 
				_scanResult.Result.EntryProperties);
		}

		/// <summary>
		/// Deletes run before inserts and updates; each step returns at once when its list is null
		/// or empty.
		/// </summary>
		private async Task SaveSyncEntities()
		{
			await DeleteSyncEntities();
			await AddSyncEntities();
			await UpdateSyncEntities();
		}

		private async Task UpdateSyncEntities()
		{
			if (_changedSyncEntities == null || _changedSyncEntities.Count == 0)
			{
				return;
			}

			_logger.LogInformation($"Started UpdateSyncEntities for job {_scanResult.Job.JobId}, count: {_changedSyncEntities.Count}");
			// Select mutates and returns the same objects, and ToList forces the lambda to run, so
			// paths and parent paths are lowercased before the batch save.
			_changedSyncEntities = _changedSyncEntities.Select(s =>
			{
				s.Path = s.Path.ToLower();
				if (s.ParentLdapSyncEntity != null)
				{
					s.ParentLdapSyncEntity.Path = s.ParentLdapSyncEntity.Path.ToLower();
				}

				return s;
			}).ToList();
			await _dalEntity.SaveLdapSyncEntitiesBatch(_changedSyncEntities);
			_logger.LogInformation($"Finished UpdateSyncEntities for job {_scanResult.Job.JobId}, count updated: {_changedSyncEntities.Count}");
		}

		/// <summary>
		/// Queued rows come from _dbSyncEntities, so lowercasing their paths here also changes
		/// those loaded objects before the path lookup.
		/// </summary>
		private async Task DeleteSyncEntities()
		{
			if (_deletedSyncEntities == null || _deletedSyncEntities.Count == 0)
			{
				return;
			}

			_logger.LogInformation($"Started DeleteSyncEntities for job {_scanResult.Job.JobId}, count: {_deletedSyncEntities.Count}");
			List<LdapSyncEntity> deleteList = new List<LdapSyncEntity>();
			foreach (var syncEnt in _deletedSyncEntities)
			{
				syncEnt.Path = syncEnt.Path.ToLower();
				if (syncEnt.ParentLdapSyncEntity != null)
				{
					syncEnt.ParentLdapSyncEntity.Path = syncEnt.ParentLdapSyncEntity.Path.ToLower();
				}

				LdapSyncEntity syncEntityFromDb = _dbSyncEntities.FirstOrDefault(de => de.Path == syncEnt.Path);
				if (syncEntityFromDb != null)
				{
					deleteList.Add(syncEnt);
				}
			}

			await _dalEntity.DeleteSyncEntities(deleteList);
			_logger.LogInformation($"Finished DeleteSyncEntities for job {_scanResult.Job.JobId}, count deleted: {deleteList.Count}");
		}

		/// <summary>
		/// Each new sync entity is marked '1', stamped and lowercased, then added after its
		/// ancestors, so parents come before children in the batch.
		/// </summary>
		private async Task AddSyncEntities()
		{
			if (_newSyncEntities == null || _newSyncEntities.Count == 0)
			{
				return;
			}

			_logger.LogInformation($"Started AddSyncEntities for job {_scanResult.Job.JobId}, count: {_newSyncEntities.Count}");
			List<LdapSyncEntity> saveList = new List<LdapSyncEntity>();
			foreach (var syncEnt in _newSyncEntities)
			{
				syncEnt.ShouldBeSync = '1';
				syncEnt.LastSyncDate = GetLastSyncDate();
				syncEnt.Path = syncEnt.Path.ToLower();
				if (syncEnt.ParentLdapSyncEntity != null)
				{
					syncEnt.ParentLdapSyncEntity.Path = syncEnt.ParentLdapSyncEntity.Path.ToLower();
				}

				AddSyncEntityToSaveList(syncEnt, saveList);
			}

			await _dalEntity.SaveLdapSyncEntitiesBatch(saveList);
			_logger.LogInformation($"Finished AddSyncEntities for job {_scanResult.Job.JobId}, count added: {saveList.Count}");
		}

		/// <summary>
		/// Recurses up the parent chain first, then adds the entity only if it is new and not yet
		/// listed under the key comparer. Example: root, ou and user are all new, so the list
		/// becomes [root, ou, user]; if ou is stored, it is skipped but root is still added.
		/// </summary>
		private void AddSyncEntityToSaveList(LdapSyncEntity syncEntity, ICollection<LdapSyncEntity> saveList)
		{
			if (syncEntity.ParentLdapSyncEntity != null)
			{
				AddSyncEntityToSaveList(syncEntity.ParentLdapSyncEntity, saveList);
			}

			if (!saveList.Contains(syncEntity, _syncEntityKeyComparer) && _newSyncEntities.Contains(syncEntity, _syncEntityKeyComparer))
			{
				saveList.Add(syncEntity);
			}
		}

		/// <summary>
		/// Changed means reported, not new, and unequal under the ShouldBeSync comparer to every
		/// stored row; the caller assigns the filled list back to the same field.
		/// </summary>
		private List<LdapSyncEntity> MakeChangedSyncEntities()
		{
			_changedSyncEntities = _ldapSyncEntities
				.Except(_newSyncEntities, _syncEntityKeyComparer)
				.Except(_dbSyncEntities, _ldapSyncEntityShouldBeSyncComparer)
				.ToList();

			return FillPropertiesForSyncEntities().ToList();
		}

		/// <summary>
		/// A lazy iterator, run by the ToList in MakeChangedEntities. When a stored entity exists,
		/// it copies the scanned values onto the stored object and returns that object; otherwise
		/// it returns the scanned entity marked '1'.
		/// </summary>
		private IEnumerable<LdapEntity> FillPropertiesForEntities()
		{
			foreach (var entity in _changedEntities)
			{
				var dbEntity = _dbEntities.GetValueOrDefault(entity.LdapUniqueId);
				if (dbEntity != null)
				{
					// The link to the Bravatia object is dropped when the entity's type or name
					// has changed, so it is linked again later.
					dbEntity.BravatiaObjectId = dbEntity.EntityType == entity.EntityType && dbEntity.Name == entity.Name ? dbEntity.BravatiaObjectId : null;
					dbEntity.LastSyncDate = GetLastSyncDate();
					dbEntity.Name = entity.Name;
					// ShouldBeSync flows from the stored object to the scanned one, never the
					// reverse, so the saved row keeps its stored flag.
					entity.ShouldBeSync = dbEntity.ShouldBeSync;
					dbEntity.EntityType = entity.EntityType;
					dbEntity.WhenChanged = entity.WhenChanged;
				    dbEntity.LdapUniqueId = entity.LdapUniqueId;
					dbEntity.Email = entity.Email;

					yield return dbEntity;
				}
				else
				{
					entity.ShouldBeSync = '1';
					yield return entity;
				}
			}
		}

		private async Task SaveEntities()
		{
			await AddEntities();
			await UpdateEntities();
		}

		/// <summary>
		/// Sync entities of new entities are marked '1' here too, so they carry the flag before
		/// AddSyncEntities runs.
		/// </summary>
		private async Task AddEntities()
		{
			if (_newEntities.Count == 0)
			{
				return;
			}

			_logger.LogInformation($"Started AddEntities for job {_scanResult.Job.JobId}, count: {_newEntities.Count}");
			foreach (var entity in _newEntities)
			{
				entity.ShouldBeSync = '1';
				entity.LastSyncDate = GetLastSyncDate();

				foreach (var syncEntity in entity.SyncEntities)
				{
					syncEntity.ShouldBeSync = '1';
				}
			}

			await _dalEntity.SaveLdapEntitiesBatch(_newEntities);
			_logger.LogInformation($"Finished AddEntities for job {_scanResult.Job.JobId}, count added: {_newEntities.Count}");
		}

		/// <summary>
		/// Saves in two passes with a predicate each: groups, users, security groups, OUs and local
		/// groups first, then computers and domains.
		/// </summary>
		private async Task UpdateEntities()
		{
			if (_changedEntities.Count == 0)
			{
				return;
			}

			_logger.LogInformation($"Started UpdateEntities for job {_scanResult.Job.JobId}, count: {_changedEntities.Count}");
			var firstBatchEnts = new List<Func<LdapEntity, bool>>()
			{
				entity => entity.EntityType == LdapEntityType.Group
						  || entity.EntityType == LdapEntityType.User
						  || entity.EntityType == LdapEntityType.SecurityGroup
						  || entity.EntityType == LdapEntityType.OrganizationalUnit
						  || entity.EntityType == LdapEntityType.LocalGroup
			};
			await _dalEntity.SaveLdapEntitiesBatch(_changedEntities, firstBatchEnts);

			var secondBatchEnts = new List<Func<LdapEntity, bool>>()
			{
				entity => entity.EntityType == LdapEntityType.Computer || entity.EntityType == LdapEntityType.Domain
			};
			await _dalEntity.SaveLdapEntitiesBatch(_changedEntities, secondBatchEnts);
			_logger.LogInformation($"Finished UpdateEntities for job {_scanResult.Job.JobId}, count updated: {_changedEntities.Count}");
		}

		/// <summary>
		/// Stored entities here are only those attached to this sync's stored sync entities.
		/// Intersect returns the stored objects whose data equals a scanned one. Changed is what
		/// remains of the scan after removing entities matching those by key, new entities, and
		/// entities equal under the ShouldBeSync comparer, plus the unlinked stored ones. Example:
		/// A renamed, B unchanged and C new gives A only, with B's stored object added when it has
		/// no object id but ShouldSync is true.
		/// </summary>
		private List<LdapEntity> MakeChangedEntities()
		{
			List<LdapEntity> allDbEntities = _dbSyncEntities.Select(e => e.Entity).Distinct().ToList();
			List<LdapEntity> commonEntities = allDbEntities.Intersect(_scanResult.Result.Entities, _entityDataComparer).ToList();
			// Unchanged entities that have no Bravatia object id but still have ShouldSync set are
			// treated as changed, so they get linked again.
			List<LdapEntity> commonEntitiesWithNoLinkToObject = commonEntities.Where(le => !le.BravatiaObjectId.HasValue && le.ShouldSync).ToList();
			_logger.LogDebug("Found [{0}] broken entities (that are not linked to bravatia objects)", commonEntitiesWithNoLinkToObject.Count);

			_changedEntities = _scanResult.Result.Entities
				.Except(commonEntities, _entityKeyComparer)
				.Except(_newEntities, _entityKeyComparer)
				.Except(allDbEntities, _ldapEntityShouldBeSyncComparer)
				.Concat(commonEntitiesWithNoLinkToObject)
				.Distinct().ToList();

			return FillPropertiesForEntities().ToList();
		}

		/// <summary>
		/// Copies the stored entity Id onto each sync entity's Entity. When a stored row has the
		/// same path ignoring case, it copies the scanned sync definition, relation, parent and
		/// children onto the stored row and returns it; otherwise it returns the scanned row marked
		/// '1'.
		/// </summary>
		private IEnumerable<LdapSyncEntity> FillPropertiesForSyncEntities()
		{
			foreach (var changedSyncEnt in _changedSyncEntities)
			{
				// fill Id if db entity
				var dbEntity = _dbEntities.GetValueOrDefault(changedSyncEnt.Entity.LdapUniqueId);
				if (dbEntity != null)
				{
					changedSyncEnt.Entity.Id = dbEntity.Id;
				}

				var syncEntity = _dbSyncEntities.FirstOrDefault(de => de.Path.Equals(changedSyncEnt.Path, StringComparison.OrdinalIgnoreCase));
				if (syncEntity != null)
				{ // check ShouldBeSync property in db syncEnt
					changedSyncEnt.ShouldBeSync = syncEntity.ShouldBeSync;
					syncEntity.RelationBuiltInBravaTia = changedSyncEnt.RelationBuiltInBravaTia;
					syncEntity.LastSyncDate = GetLastSyncDate();
					syncEntity.LdapSyncDef = changedSyncEnt.LdapSyncDef;
					syncEntity.ParentLdapSyncEntity = changedSyncEnt.ParentLdapSyncEntity;
					syncEntity.ChildSyncEntities = changedSyncEnt.ChildSyncEntities;

					yield return syncEntity;
				}
				else
				{
					changedSyncEnt.ShouldBeSync = '1';
					yield return changedSyncEnt;
				}
			}
		}

		/// <summary>
		/// Builds one pair per entry-property entry, pairing its key with the value of its first
		/// property whose key contains "mail", or the default value if none does. Each entity then
		/// takes the email of the first entry whose key contains its unique id as a case-sensitive
		/// substring, so an id inside a longer key also matches; with no match the email is null.
		/// </summary>
		private void AttachEmailPropertyToEntities()
		{
			var emailParser = _scanResult.Result.EntryProperties.Select(m => new
			{
				CN = m.Key,
				Email = m.Value.FirstOrDefault(c => c.Key.Contains(_emailProperty)).Value
			}).ToList();

			_scanResult.Result.Entities.ToList().ForEach(x =>
			{
				x.Email = emailParser
					.Where(d => d is { })
					.FirstOrDefault(m => m.CN.Contains(x.LdapUniqueId))?.Email;
			});
		}
	}
}
