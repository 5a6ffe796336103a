using Newtonsoft.Json;
using BravaTia.EUS.Orchestration.Dependencies.Redis;
using BravaTia.EUS.Orchestration.Models.Redis;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;
using StackExchange.Redis;
using StackExchange.Redis.MultiplexerPool;

namespace BravaTia.EUS.Orchestration.Services.Redis;

public class RedisProcessesPublisher : IRedisProcessesPublisher
{
    #region Private fields...

    private readonly Func<Task<IReconnectableConnectionMultiplexer>> _getRedisConnection;

    private readonly IConfig _config;
    private readonly ILogger _logger;
    private readonly IEUSInstanceIdentifierProvider _instanceIdentifierProvider;

    /// <summary>
    /// Copies the interface into the concrete ReleasedProcess so that JSON serialisation sees a
    /// known concrete type with exactly these fields.
    /// </summary>
    private readonly Func<IReleasedProcess, ReleasedProcess> _transformProcessInterfaceToInstance = process =>
        new(process.ReleaseType,
            process.ProcessId,
            process.ProcessName,
            process.ReleaseDateTime,
            process.DocumentPath,
            process.ProcessPath,
            process.Vendor,
            process.AgentInfo,
            process.IsResumable,
            process.ProcessGuid,
            process.HasScreenshot);
    #endregion

    #region Constructors...

    public RedisProcessesPublisher(ILogger logger, IConfig config, IEUSInstanceIdentifierProvider instanceIdentifierProvider)
    {
        _logger = logger;
        _config = config;
        _instanceIdentifierProvider = instanceIdentifierProvider;

        // Outside cloud mode the connection getter stays null; every publish method returns early
        // before using it.
        if (_config.IsCloudMode)
        {
            _getRedisConnection = RedisConnectionFactory.GetConnection;
        }
    }

    #endregion

    #region IRedisProcessesPublisher implementation...

    /// <summary>
    /// Checks if an Redis instance is running and if so, it pushes a message to the Processes channel to update
    /// the data in Redis by adding new item if it doesn't exist.
    /// </summary>
    /// <param name="process">The <see cref="IReleasedProcess"/> that has been released and needs to be stored in Redis.</param>
    /// <param name="customerId">The Cloud customer ID for the processed process.</param>
    public async Task TryPublishOnAddProcess(IReleasedProcess process, string customerId)
    {
        // Publish failures are logged and swallowed, so a Redis outage never fails the caller's
        // process release.
        try
        {
            if (!_config.IsCloudMode)
            {
                return;
            }

            // The subscription service can stop these publishes; the screenshot update below does
            // not check this gate.
            if (!RedisSubscriptionHostedService.ShouldPublishMessageToRedisProcessesSubscriptions())
            {
                return;
            }

            // The customer id and the instance identifier travel with the message so other nodes
            // can scope the change and recognise their own publishes.
            var message = new ProcessStateChangeRedisMessage(ProcessStateChangeOperationType.TryAdd, customerId, _transformProcessInterfaceToInstance(process), _instanceIdentifierProvider.GetInstanceIdentifier());

            // If all connections were closed this returns null, and the resulting exception is
            // caught and logged below.
            var redis = await _getRedisConnection();
            await redis.Connection.GetSubscriber().PublishAsync((RedisChannel)_config.Redis.ProcessesChannel.Channel, JsonConvert.SerializeObject(message));
        }
        catch (Exception e)
        {
            _logger.Error(FunctionalPart.Redis, $"OnTryAddNewProcess: Failed to publish process {process} for customer {customerId}.\nError: {e.Message}");
        }
    }

    /// <summary>
    /// Checks if an Redis instance is running and if so, it pushes a message to the Processes channel to update
    /// the data in Redis by removing an existing item if it exists.
    /// </summary>
    /// <param name="process">The <see cref="IReleasedProcess"/> that needs to be removed from Redis.</param>
    /// <param name="customerId">The Cloud customer ID for the processed process.</param>
    public async Task TryPublishOnRemoveProcess(IReleasedProcess process, string customerId)
    {
        try
        {
            if (!_config.IsCloudMode)
            {
                return;
            }

            if (!RedisSubscriptionHostedService.ShouldPublishMessageToRedisProcessesSubscriptions())
            {
                return;
            }

            var message = new ProcessStateChangeRedisMessage(ProcessStateChangeOperationType.TryRemove, customerId, _transformProcessInterfaceToInstance(process), _instanceIdentifierProvider.GetInstanceIdentifier());

            var redis = await _getRedisConnection();
            await redis.Connection.GetSubscriber().PublishAsync((RedisChannel)_config.Redis.ProcessesChannel.Channel, JsonConvert.SerializeObject(message));
        }
        catch (Exception e)
        {
            // The message text names the add operation although this path is the removal.
            _logger.Error(FunctionalPart.Redis, $"OnTryAddNewProcess: Failed to publish process {process} for customer {customerId}.\nError: {e.Message}");
        }
    }

    public async Task TryPublishToUpdateTheHasScreenshotProperty(IReleasedProcess process, string customerId)
    {
        try
        {
            if (!_config.IsCloudMode)
            {
                return;
            }

            var message = new ProcessStateChangeRedisMessage(ProcessStateChangeOperationType.TryToUpdateTheHasScreenshotProperty, customerId, _transformProcessInterfaceToInstance(process), _instanceIdentifierProvider.GetInstanceIdentifier());

            var redis = await _getRedisConnection();
            await redis.Connection.GetSubscriber().PublishAsync((RedisChannel)_config.Redis.ProcessesChannel.Channel, JsonConvert.SerializeObject(message));
        }
        catch (Exception e)
        {
            _logger.Error(FunctionalPart.Redis, $"TryPublishToUpdateTheHasScreenshotProperty: Failed to publish process {process} for customer {customerId}.\nError: {e.Message}");
        }
    }
    #endregion
}
