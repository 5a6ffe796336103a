/*
 * Keeps an in-memory, thread-safe store of released processes keyed by process GUID and customer
 * id, and mirrors successful adds and removes to a Redis publisher. Publishing happens only when
 * the local dictionary actually changed, so the store and the published events stay in step. Reads
 * copy matching values into new lists, while the process objects themselves stay shared with the
 * store.
 */
using BravaTia.Shared.Domain;
using BravaTia.Shared.DI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.EUS.Orchestration.Dependencies.Redis;

namespace BravaTia.EUS.Services.Storage
{
    public class ProcessesRepository : IProcessesRepository
    {
        private readonly ILogger _logger;
        /// <summary>
        /// The key pairs GUID with customer, so one GUID under two customers is stored as two
        /// separate entries.
        /// </summary>
        private readonly ConcurrentDictionary<(string processGuid, string customerId), IReleasedProcess> _releasedProcesses;
        private readonly IRedisProcessesPublisher _redisProcessesPublisher;

        public ProcessesRepository(
            ILogger logger,
            IRedisProcessesPublisher redisProcessesPublisher)
        {
            _logger = logger;
            _releasedProcesses = new ConcurrentDictionary<(string processGuid, string customerId), IReleasedProcess>();
            _redisProcessesPublisher = redisProcessesPublisher;
        }

        /// <summary>
        /// The predicate sees both key and value; the returned list is a fresh copy, so changing it
        /// leaves the store untouched.
        /// </summary>
        public List<IReleasedProcess> GetReleasedProcesses(Func<(string processGuid, string customerId), IReleasedProcess, bool> predicate)
        {
            return _releasedProcesses
                .Where(kv => predicate(kv.Key, kv.Value))
                .Select(kv => kv.Value)
                .ToList();
        }

        public List<IReleasedProcess> GetReleasedProcesses(string customerId)
        {
            return _releasedProcesses
                .Where(keyValue => keyValue.Key.customerId == customerId)
                .Select(keyValue => keyValue.Value)
                .ToList();
        }

        public async Task AddReleasedProcess(IReleasedProcess releasedProcess, string customerId)
        {
            // TryAdd is false for an existing key, so duplicates neither overwrite the stored
            // process nor publish again.
            if (_releasedProcesses.TryAdd((releasedProcess.ProcessGuid, customerId), releasedProcess))
            {
                await _redisProcessesPublisher.TryPublishOnAddProcess(releasedProcess, customerId);
            }
        }

        public async Task RemoveReleasedProcess(string processGuid, string customerId)
        {
            // Only an actual removal publishes, and it passes the removed object; an unknown key
            // logs a warning instead of throwing.
            if (_releasedProcesses.TryRemove((processGuid, customerId), out var tryRemoveValue))
            {
                      await _redisProcessesPublisher.TryPublishOnRemoveProcess(tryRemoveValue, customerId);
                _logger.Debug(Shared.DIDependencies.Logging.FunctionalPart.Orchestration,
                    $"Removed from ProcessesRepository for customer {customerId}. Process GUID: {tryRemoveValue.ProcessGuid}, Process Name: {tryRemoveValue.ProcessName}");
            }
            else
            {
                _logger.Warning(Shared.DIDependencies.Logging.FunctionalPart.Orchestration,
                    $"Failed to remove from ProcessesRepository for customer {customerId}. Process GUID: {processGuid}");
            }
        }

        public void UpdateTheHasScreenshotProperty(string processGuid, string customerId, bool hasScreenshot)
        {
            // Matches on process GUID only; the lazy query is enumerated again by Any and First.
            var process = _releasedProcesses.Where(pair=> pair.Value.ProcessGuid == processGuid);
            if (process.Any())
            {
                // This changes the shared object in place, so every holder sees it, and nothing is
                // published.
                process.First().Value.HasScreenshot = hasScreenshot;
            }
        }
    }
}
