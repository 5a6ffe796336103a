/*
 * Polls the sync status of credentials on a timer per credential and hands each result to a
 * callback supplied by the caller until a final status arrives. Subscribe stores a
 * PollingSubscription in a concurrent dictionary keyed by credential ID, starts a repeating
 * System.Timers.Timer and fires one poll at once. Each tick calls
 * ISynchronizeService.GetScanStatus. Polling ends on a status other than Unknown, on an ID that is
 * not an integer, on Unsubscribe, or on Dispose, and each of these stops and disposes the timer.
 */
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using System.Collections.Concurrent;
using System.Timers;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using BravaTia.CloudBrokerAgent.Domain;
namespace CloudBrokerAgentUI.Core.Services
{
    public class CredentialStatusPollingService : ICredentialStatusPollingService, IDisposable
    {
        /// <summary>
        /// Holds one credential's callback and timer; PollStatusAsync compares this exact instance
        /// with the dictionary entry before it removes it.
        /// </summary>
        private class PollingSubscription
        {
            public string CredentialId { get; set; } = string.Empty;
            public Action<ScanStatusDto> OnStatusReceived { get; set; }
            public System.Timers.Timer Timer { get; set; }
        }
        private ISynchronizeService _synchronizeService;
        private ILogger<CredentialStatusPollingService> _logger;

        /// <summary>
        /// Subscribe, Unsubscribe, timer callbacks running on thread-pool threads and Dispose all
        /// touch this map, hence the concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<string, PollingSubscription> _subscriptions;
        public CredentialStatusPollingService(
          ISynchronizeService synchronizeService,
          ILogger<CredentialStatusPollingService> logger)
        {
            _synchronizeService = synchronizeService;
            _logger = logger;
            _subscriptions = new ConcurrentDictionary<string, PollingSubscription>();
        }

        public void Subscribe(string credentialId, int intervalSeconds, Action<ScanStatusDto> onStatusReceived)
        {

            // A second Subscribe for the same ID replaces the first; the old entry is removed and
            // its timer stopped and disposed before the new timer is created.
            if (_subscriptions.ContainsKey(credentialId))
            {
                _logger.LogDebug("Unsubscribing existing subscription for credential ID: {CredentialId}", credentialId);
                Unsubscribe(credentialId);
            }

            // Create new subscription
            var subscription = new PollingSubscription
            {
                CredentialId = credentialId,
                OnStatusReceived = onStatusReceived,
                Timer = new System.Timers.Timer(intervalSeconds * 1000)
            };


            // Elapsed is raised on the thread pool each interval whether or not the previous poll
            // has finished, so polls for one ID can overlap when a request takes longer than the
            // interval.
            subscription.Timer.Elapsed += async (_, _) => await PollStatusAsync(subscription);
            // The interval is intervalSeconds * 1000 milliseconds, e.g. 5 gives 5000, and
            // AutoReset makes it repeat; a zero or negative result makes the Timer constructor
            // throw ArgumentException before anything is stored.
            subscription.Timer.AutoReset = true;
            subscription.Timer.Start();


            // This is the entry that Unsubscribe and the final-status check in PollStatusAsync
            // later remove.
            _subscriptions[credentialId] = subscription;

            _logger.LogInformation(
                "Started polling for credential ID: {CredentialId} with interval: {Interval}s",
                credentialId, intervalSeconds);


            // The first poll runs right away instead of one interval later; the task is not
            // awaited, so Subscribe returns before the request completes, and errors are handled
            // inside PollStatusAsync.
            PollStatusAsync(subscription);
        }

        public void Unsubscribe(string credentialId)
        {
            // TryRemove makes this a no-op for an unknown or already removed ID, so a repeated
            // call does nothing.
            if (_subscriptions.TryRemove(credentialId, out var subscription))
            {
                subscription.Timer.Stop();
                subscription.Timer.Dispose();

                _logger.LogInformation("Stopped polling for credential ID: {CredentialId}", credentialId);
            }
        }

        private async Task PollStatusAsync(PollingSubscription subscription)
        {
            try
            {
                // IDs are kept as strings, but GetScanStatus needs an int, so a value such as
                // "12a" ends the subscription instead of failing again on every tick.
                if (!int.TryParse(subscription.CredentialId, out int credentialId))
                {
                    _logger.LogError("Invalid credential ID format: {CredentialId}", subscription.CredentialId);
                    Unsubscribe(subscription.CredentialId);
                    return;
                }

                _logger.LogDebug("Polling status for credential ID: {CredentialId}", subscription.CredentialId);


                // Exceptions from this call are caught and logged below while the timer keeps
                // running, so a failed request is tried again at the next tick.
                var status = await _synchronizeService.GetScanStatus(credentialId);


                if (status != null)
                {
                    _logger.LogInformation(
                        "Received status for credential ID: {CredentialId}, Status: {Status}",
                        subscription.CredentialId, status.Status);


                    // The callback runs on the timer's thread-pool thread, not on the subscribing
                    // thread, and it receives every non-null status, Unknown included.
                    subscription.OnStatusReceived?.Invoke(status);

                    // Unknown counts as still in progress; any other SyncStatus is taken as final
                    // and stops polling after the callback has seen it.
                    if (status.Status != SyncStatus.Unknown)
                    {
                        _logger.LogInformation(
                            "Final status received for credential ID: {CredentialId}, unsubscribing",
                            subscription.CredentialId);
                        // Removing the exact key/value pair succeeds only while the dictionary
                        // still holds this subscription object, so a newer subscription under the
                        // same ID keeps its timer, and a tick that finds the entry already removed
                        // skips Stop and Dispose.
                        if (((ICollection<KeyValuePair<string, PollingSubscription>>)_subscriptions).Remove(
                            new KeyValuePair<string, PollingSubscription>(subscription.CredentialId, subscription)))
                        {
                            subscription.Timer.Stop();
                            subscription.Timer.Dispose();
                            _logger.LogInformation("Stopped polling for credential ID: {CredentialId}", subscription.CredentialId);
                        }
                    }
                    else
                    {
                        _logger.LogDebug(
                            "Status is Unknown for credential ID: {CredentialId}, continuing polling",
                            subscription.CredentialId);
                    }
                }
                else
                {
                    // A null status is only logged, and polling continues at the next tick.
                    _logger.LogWarning("Received null status for credential ID: {CredentialId}", subscription.CredentialId);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "Error polling status for credential ID: {CredentialId}",
                    subscription.CredentialId);
            }
        }

        public void Dispose()
        {
            _logger.LogInformation(
                "Disposing CredentialStatusPollingService with {Count} active subscriptions",
                _subscriptions.Count);

            // Stops every remaining timer; a poll that is already running can still finish after
            // Dispose returns.
            foreach (var subscription in _subscriptions.Values)
            {
                subscription.Timer.Stop();
                subscription.Timer.Dispose();
            }

            _subscriptions.Clear();
        }
    }
}
