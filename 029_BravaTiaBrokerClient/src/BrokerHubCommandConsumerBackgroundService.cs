/*
 * Runs a hosted loop that consumes broker command response messages. Each message goes to the
 * caching handler and then, when one is registered, to an optional extra handler. The constructor
 * selects the consumer by its identifier and resolves the extra handler if present. ExecuteAsync
 * starts the loop on a thread-pool task and returns. Per-message failures are logged inside the
 * callback, so they never propagate out of it.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BravaTia.BrokerClient.Interfaces;
using BravaTia.Infrastructure.Messaging.Abstractions.Consume;
using BravaTia.Infrastructure.Messaging.Abstractions.Models;
using BravaTia.Infrastructure.Messaging.Extensions;

namespace BravaTia.BrokerClient;

public class BrokerHubCommandConsumerBackgroundService : BackgroundService
{
    #region Private members

    private readonly ILogger<BrokerHubCommandConsumerBackgroundService> _logger;
    private readonly IBrokerHubCommandConsumerHandler _brokerHubCommandConsumerHandler;
    /// <summary>
    /// Null when no extra handler is registered, which is why every use is null-checked.
    /// </summary>
    private readonly IBrokerHubCommandConsumerAdditionalHandler? _brokerHubCommandConsumerAdditionalHandler;
    private readonly IBravaTiaKafkaConsumer _consumer;

    #endregion

    #region constructor

    public BrokerHubCommandConsumerBackgroundService(ILogger<BrokerHubCommandConsumerBackgroundService> logger,
        IEnumerable<IBravaTiaKafkaConsumer> consumers,
        IBrokerHubCommandConsumerHandler brokerHubCommandConsumerHandler,
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _brokerHubCommandConsumerHandler = brokerHubCommandConsumerHandler;
        _consumer = consumers.GetByIdentifier("BrokerCommandsResultsConsumer");

        try
        {
            // GetRequiredService throws when the service is missing, so the catch turns its
            // absence into a debug log and leaves the field null.
            _brokerHubCommandConsumerAdditionalHandler =
                serviceProvider.GetRequiredService<IBrokerHubCommandConsumerAdditionalHandler>();
        }
        catch (Exception)
        {
            logger.LogDebug("No additional handler " +
                            "[ILicenseMangerLicenceEventAdditionalHandler] registered for feature events will use only default.");
        }
    }

    #endregion

    #region Protected methods

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Task.Run hands the loop to the thread pool, so host startup is not held up even if
        // StartConsumingMessagesAsync runs synchronously for a while.
        return Task.Run(() => Consume(stoppingToken), stoppingToken);
    }

    #endregion

    #region Private methods

    private async Task Consume(CancellationToken cancellationToken)
    {
        _logger.LogInformation("BrokerHubCommandConsumerBackgroundService | Start consuming");
        
        await _consumer.StartConsumingMessagesAsync(async (result, metadata) =>
        {
            try
            {
                // Any payload containing the text "error", anywhere and case-sensitively, is
                // thrown here and only logged, so neither handler sees it.
                if (result.Message.Value.Contains("error"))
                    throw new Exception("Message processing failed.");

                // Awaited, so failures inside the handler reach this catch, and the
                // next message is handled only after caching is done.
                await _brokerHubCommandConsumerHandler.HandleCommandResponseAsync(
                    result.Message.Value,
                    metadata,
                    cancellationToken);

                // Runs only after the default handler succeeds; if that handler throws, the extra
                // handler is skipped for this message.
                if (_brokerHubCommandConsumerAdditionalHandler != null)
                    await _brokerHubCommandConsumerAdditionalHandler.HandleCommandResponseAsync(
                        result.Message.Value,
                        metadata,
                        cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Command Consumer error.");
            }
        },
            cancellationToken);
    }

    #endregion
}
