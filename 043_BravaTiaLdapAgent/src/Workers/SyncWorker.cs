/*
 * Runs one sync definition against its LDAP domain. The constructor prepares the domain settings
 * and a connector. Synchronize and SyncAnEntity each connect first and return an empty result if
 * the server is unavailable. Every scan runs twice, once with group logic and once with project
 * logic, and MergeScanResults folds the second result into the first. ActiveObjectsOnly == 1
 * switches to a scan limited to the names in _activeObjects.
 */
using NLog;
using BravaTia.Ldap.Agent.SyncLogic;
using BravaTia.Ldap.LdapConnector.Access;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Models.SyncDefinition;
using System.Diagnostics;

namespace BravaTia.Ldap.Agent.Workers
{
    public class SyncWorker
        : Ldap.Models.Interface.AgentWorkers.ISyncWorker
    {
        private readonly ILogger _logger;
        private readonly SyncDef _syncDef;
        private readonly SyncLogic.LdapConnector _ldapConnector;
        private readonly Ldap.Models.Class.LdapDomain _ldapDomain;

        /// <summary>
        /// May be null, in which case the active-object scan gets an empty name list.
        /// </summary>
        private readonly JalderenActiveObjectsResponse _activeObjects;

        private AgentConfigApp _configApp;

        public SyncWorker(ILogger logger,
                         SyncDef syncDef,
                         JalderenActiveObjectsResponse activeObjects,
                         AgentConfigApp configApp)
        {

            _logger = logger;
            _syncDef = syncDef;
            _ldapDomain = syncDef.Domain;
            _activeObjects = activeObjects;
            _configApp = configApp;
            // _ldapDomain is the same object as syncDef.Domain, so these assignments also change
            // the caller's SyncDef.
            _ldapDomain.Password = Encryptor.SafeDecrypt(_ldapDomain.Password);
            _ldapDomain.ClientSecret = Encryptor.SafeDecrypt(_ldapDomain.ClientSecret);
            _ldapDomain.Port = _ldapDomain.GetPortNumber();
            _ldapConnector = new SyncLogic.LdapConnector();
        }

        public SyncScanResult Synchronize()
        {
            if (_ldapConnector.Connect(_syncDef, _ldapDomain, _configApp) == true)
            {
                _logger.Info($"[{_syncDef.SyncDefId},{_syncDef.Name}] Start synchronization. " +
                             $"sync type: [{_syncDef.SyncType}], " +
                             $"project sync type: [{_syncDef.ProjectSyncType}]" +
                             $" objects to sync: [{_syncDef.ObjectsTypeToSync}], sync name: {_syncDef.Name}, " +
                             $"only active users:{_syncDef.ActiveObjectsOnly == 1}, " +
                             $"StartNodePath:{_syncDef.StartNodePath}");

                var stopWatch = Stopwatch.StartNew();

                var result = MakeSyncStructure();

                _logger.Info($"Finished synchronization of sync [{_syncDef.SyncDefId},{_syncDef.Name}]. elapsed:{stopWatch.Elapsed}.");
                return result;
            }

            _logger.Error($"Could not run synchronization of sync [{_syncDef.SyncDefId},{_syncDef.Name}], since ldap server is not available");
            // The empty result signals an unreachable server instead of an exception.
            return new SyncScanResult(new List<LdapEntity>(), new Dictionary<string, Dictionary<string, string>>());
        }

        /// <summary>
        /// entityId is used only in log messages. The same empty LdapSyncEntityDto instance is
        /// passed to both passes.
        /// </summary>
        public SyncScanResult SyncAnEntity(int entityId, string entityLdapUniqueId)
        {
            if (_ldapConnector.Connect(_syncDef, _ldapDomain, _configApp) == true)
            {
                _logger.Info($"Start synchronization of an entity. Entity Id: [{entityId}], entityLdapUniqueId: [{entityLdapUniqueId}]");

                var stopWatch = Stopwatch.StartNew();

                try
                {
                    var entityDto = new LdapSyncEntityDto();
                    var groupsScan = _ldapConnector.GetLdapEntity(entityDto, entityLdapUniqueId, SyncLogicFactory.CreateGroupSyncLogic);
                    var projectsScan = _ldapConnector.GetLdapEntity(entityDto, entityLdapUniqueId, SyncLogicFactory.CreateProjectSyncLogic);
                    return MergeScanResults(groupsScan, projectsScan);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, $"[{_syncDef.SyncDefId},{_syncDef.Name},{entityId}] Failed sync entity");
                    // Rethrows after logging so the caller sees the failure. The finally block
                    // logs elapsed time on both success and failure.
                    throw;
                }
                finally
                {
                    _logger.Info($"[{_syncDef.SyncDefId},{_syncDef.Name},{entityId}] SyncAnEntity finished. elapsed: {stopWatch.Elapsed}");
                }
            }
            _logger.Error($"Could not run synchronization of sync [{_syncDef.SyncDefId},{_syncDef.Name}] for an entity, since ldap server is not available");
            return new SyncScanResult(new List<LdapEntity>(), new Dictionary<string, Dictionary<string, string>>());
        }

        private SyncScanResult MakeSyncStructure()
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                // Picks the active-objects scan only for the exact value 1; any other value runs
                // the full structure scan.
                var result = _syncDef.ActiveObjectsOnly == 1 ?
                            SyncActiveObjectsStructure() :
                            SyncStructure();

                _logger.Info($"[{_syncDef.SyncDefId},{_syncDef.Name}] Finished making ldap structure " +
                             $"(Ldap entities {result.Entities.Count}). elapsed:{stopWatch.Elapsed}");
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"[{_syncDef.SyncDefId},{_syncDef.Name}] Failed make ldap structure. elapsed:{stopWatch.Elapsed}");
                throw;
            }
        }

        private SyncScanResult SyncStructure()
        {
            var stopWatch = Stopwatch.StartNew();

            var funcStartTime = DateTime.UtcNow;
            try
            {
                _logger.Debug($"Start SyncStructure of sync [{_syncDef.SyncDefId},{_syncDef.Name}]");

                _logger.Info("Using Group sync logic");
                var createLogic = SyncLogicFactory.CreateGroupSyncLogic;
                // The group pass runs before the project pass, and MergeScanResults keeps the
                // group pass's entities when both passes find the same object.
                var syncResult = _ldapConnector.GetLdapEntities(_syncDef, createLogic);

                _logger.Info("Using Project sync logic");
                createLogic = SyncLogicFactory.CreateProjectSyncLogic;
                var projSyncResult = _ldapConnector.GetLdapEntities(_syncDef, createLogic);

                syncResult = MergeScanResults(syncResult, projSyncResult);

                // The logged time covers both passes and the merge.
                stopWatch.Stop();

                _logger.Info("LdapPerformance - GetLdapEntities took:" + stopWatch.Elapsed.ToString());

                return syncResult;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Failed sync structure for sync [{_syncDef.SyncDefId},{_syncDef.Name}], running from {funcStartTime}");
                throw;
            }
        }


        private SyncScanResult SyncActiveObjectsStructure()
        {
            // Any object type other than User is logged as "computers".
            var objectType = _syncDef.ObjectsTypeToSync == ActiveObjectType.User ? "users" : "computers";

            var stopWatch = Stopwatch.StartNew();

            try
            {
                // A fresh empty list with preview off, so the scan starts without any existing
                // sync entities.
                IList<LdapSyncEntityDto> currSyncEntitiesDto = new List<LdapSyncEntityDto>();
                return GetActiveObjectsSyncScanResult(currSyncEntitiesDto, false);

            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Failed sync active {objectType} structure for sync [{_syncDef.SyncDefId},{_syncDef.Name}]");
                throw;
            }
            finally
            {
                _logger.Info($"LdapPerformance- SyncActiveUsersStructure.  took:{stopWatch.Elapsed}");
            }
        }

        private SyncScanResult GetActiveObjectsSyncScanResult(IList<LdapSyncEntityDto> currSyncEntitiesDto, bool isPreview)
        {
            var objectType = _syncDef.ObjectsTypeToSync == ActiveObjectType.User ? "user" : "computer";

            var stopWatch = Stopwatch.StartNew();

            string[] activeObjectsNames = new string[] { };
            if (_activeObjects != null)
            {
                activeObjectsNames = _activeObjects.Objects.Select(a => a.ObjectName).ToArray();
            }

            stopWatch.Stop();
            _logger.Info($"[{_syncDef.SyncDefId},{_syncDef.Name}] Loaded {activeObjectsNames.Length} ACTIVE {objectType}s from LdapService. elapsed: {stopWatch.Elapsed}");

            var createLogic = SyncLogicFactory.CreateGroupSyncLogic;
            // Blocks on the asynchronous call. GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException, which the caller's catch logs.
            var scanResult = _ldapConnector.GetActiveObjects(currSyncEntitiesDto, activeObjectsNames, createLogic, isPreview).GetAwaiter().GetResult();

            createLogic = SyncLogicFactory.CreateProjectSyncLogic;
            var projScanResult = _ldapConnector.GetActiveObjects(currSyncEntitiesDto, activeObjectsNames, createLogic, isPreview).GetAwaiter().GetResult();

            return MergeScanResults(scanResult, projScanResult);
        }

        /// <summary>
        /// Mutates and returns the first result and needs at least one argument. Entities are
        /// matched by object type and LdapUniqueId. New ones are appended, while a duplicate's sync
        /// entities are repointed to the existing entity and added to it. For example, if both
        /// passes find Group "Sales", the project pass's sync entity moves to the group pass's
        /// "Sales" entity and the second entity is dropped. Only Entities of later results are
        /// merged; the rest of the result comes from the first.
        /// </summary>
        private SyncScanResult MergeScanResults(params SyncScanResult[] scanResults)
        {
            var result = scanResults[0];
            if (scanResults.Length > 1)
            {
                for (var i = 1; i < scanResults.Length; i++)
                {
                    foreach (var entity in scanResults[i].Entities)
                    {
                        // A linear search for each entity, so the merge costs grow with the
                        // product of the two entity counts.
                        var foundEntity = result.Entities.FirstOrDefault(x => x.BravatiaObjectType == entity.BravatiaObjectType && x.LdapUniqueId == entity.LdapUniqueId);
                        if (foundEntity == null)
                        {
                            result.Entities.Add(entity);
                        }
                        else
                        {
                            foreach (var syncEntity in entity.SyncEntities)
                            {
                                syncEntity.Entity = foundEntity;
                                foundEntity.SyncEntities.Add(syncEntity);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
