/*
 * Turns LDAP entity changes for one customer into DsRequest messages and publishes them to the
 * LdapConnectorTopic Kafka topic. Every request carries the customer name given to the constructor
 * as its CustomerId, and the same name is passed to each send. The constructor builds the worker's
 * own Kafka client from ProducerConfig. Each of the four publish methods maps its input to
 * directory-sync types, splits it into lists of at most DsRequestRowsBatchSize, and sends one
 * request per list in order. The methods differ only in the request type and in whether they carry
 * entities or sync entities. Failures are logged with the customer name and not rethrown.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using BravaTia.Microservices;
using BravaTia.Microservices.Interfaces;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.Response;
using BravaTia.DirectorySyncModels.Classes;
using BravaTia.DirectorySyncModels.Enums;

namespace BravaTia.Ldap.Service.Workers;

public class LdapConnectorPublisherWorker: BaseWorker
{
    /// <summary>
    /// Used as CustomerId in every request, as the last argument of each Kafka send, and as the
    /// customerName log property.
    /// </summary>
    private readonly string _customerName;
    
    private readonly IMapper _mapper;
    private readonly IKafkaClient _kafkaClient;
    
    public LdapConnectorPublisherWorker(
        ILogger<LdapConnectorPublisherWorker> logger,
        string customerName,
        ILdapServiceAppConfig appConfig,
        IMapper mapper
        ): base(logger, appConfig)
    {
        _customerName = customerName;
        
        _mapper = mapper;
        
        // The client is created here instead of being injected, so each worker instance holds its
        // own client for its whole lifetime.
        _kafkaClient = new KafkaClient(AppConfig.ProducerConfig, Logger);

    }
    
    
    
    public async Task PublishNewEntitiesEventAsync(
        IList<LdapEntityDto> entities, 
        IDictionary<string, Dictionary<string, string>> properties)
    {
        
        try
        {
            // Each entity is mapped and given the property set whose key equals its LdapUniqueId.
            var lstDsEntities = entities.Select(x => AttachProperties(x, properties)).ToList();

            // need to send smaller chunks to Kafka, especially if LDAP connector is local
            var entityLists = lstDsEntities.SplitToLists(AppConfig.DsRequestRowsBatchSize);

            // Batches are awaited one at a time, so they are sent in order. If one send fails, the
            // batches before it stay sent, the rest are skipped, and the error is only logged.
            foreach (var entityList in entityLists)
            {
                var dsRequest = new DsRequest
                {
                    CustomerId = _customerName,
                    RequestType = DsRequestType.AddNewEntities,
                    DsEntities = entityList
                };

                await _kafkaClient.SendDataAsync(
                    AppConfig.LdapConnectorTopic,
                    dsRequest,
                    _customerName);
            }
            
            // The success entry is written only after every batch has been sent.
            Logger.Log(LogLevel.Debug, default(EventId),
                new CustomerLogEvent($"SendNewEntitiesRequestAsync | New entities were published to {AppConfig.LdapConnectorTopic} topic, customer: {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                null, CustomerLogEvent.Formatter);

        }
        catch (Exception exc)
        {
            // The exception is logged and swallowed, so the returned task completes normally even
            // when publishing failed.
            Logger.Log(LogLevel.Error, default(EventId),
                new CustomerLogEvent($"SendNewEntitiesRequestAsync error for customer {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                exc, CustomerLogEvent.Formatter);

        }

    }


    public async Task PublishChangedEntitiesEventAsync(IList<LdapEntityDto> entities, 
        IDictionary<string, Dictionary<string, string>> properties)
    {
        
        try
        {
            // Same flow as the new-entities path, but each request is tagged
            // UpdateExistingEntities.
            var lstDsEntities = entities.Select(x => AttachProperties(x, properties)).ToList();

            // need to send smaller chunks to Kafka, especially if LDAP connector is local
            var entityLists = lstDsEntities.SplitToLists(AppConfig.DsRequestRowsBatchSize);

            foreach (var entityList in entityLists)
            {

                var dsRequest = new DsRequest
                {
                    CustomerId = _customerName,
                    RequestType = DsRequestType.UpdateExistingEntities,
                    DsEntities = entityList
                };
                

                await _kafkaClient.SendDataAsync(
                    AppConfig.LdapConnectorTopic,
                    dsRequest, 
                    _customerName);

            }
            
            Logger.Log(LogLevel.Debug, default(EventId),
                new CustomerLogEvent($"SendChangedEntitiesRequestAsync | Changed entities were published to {AppConfig.LdapConnectorTopic} topic, customer: {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                null, CustomerLogEvent.Formatter);

        }
        catch (Exception exc)
        {
            Logger.Log(LogLevel.Error, default(EventId),
                new CustomerLogEvent($"SendChangedEntitiesRequestAsync error for customer {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                exc, CustomerLogEvent.Formatter);

        }

    }
    
    
    public async Task PublishChangedSyncEntitiesEventAsync(IList<LdapSyncEntityDto> syncEntities)
    {
        
        try
        {
            // Sync entities get no extra properties; they are mapped straight to DsSyncEntity and
            // sent in DsSyncEntities instead of DsEntities.
            var lstDsSyncEntities = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();

            // need to send smaller chunks to Kafka, especially if LDAP connector is local
            var syncEntityLists = lstDsSyncEntities.SplitToLists( AppConfig.DsRequestRowsBatchSize);

            foreach (var syncEntityList in syncEntityLists)
            {

                var dsRequest = new DsRequest
                {
                    CustomerId = _customerName,
                    RequestType = DsRequestType.UpdateSyncEntities,
                    DsSyncEntities = syncEntityList
                };

                await _kafkaClient.SendDataAsync(
                    AppConfig.LdapConnectorTopic,
                    dsRequest, 
                    _customerName);

            }
            
            Logger.Log(LogLevel.Debug, default(EventId),
                new CustomerLogEvent($"SendChangedSyncEntitiesRequestAsync | Changed sync entities were published to {AppConfig.LdapConnectorTopic} topic, customer: {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                null, CustomerLogEvent.Formatter);

        }
        catch (Exception exc)
        {
            Logger.Log(LogLevel.Error, default(EventId),
                new CustomerLogEvent($"SendChangedSyncEntitiesRequestAsync error for customer {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                exc, CustomerLogEvent.Formatter);

        }

    }
    
    public async Task PublishDeletedSyncEntitiesEventAsync(IList<LdapSyncEntityDto> syncEntities) 
    {
        
        try
        {
            // Same as the changed-sync path, except that requests are tagged DeleteSyncEntities.
            var lstDsSyncEntities = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();

            // need to send smaller chunks to Kafka, especially if LDAP connector is local
            var syncEntityLists = lstDsSyncEntities.SplitToLists( AppConfig.DsRequestRowsBatchSize);

            foreach (var syncEntityList in syncEntityLists)
            {
                var dsRequest = new DsRequest
                {
                    CustomerId = _customerName,
                    RequestType = DsRequestType.DeleteSyncEntities,
                    DsSyncEntities = syncEntityList
                };

                await _kafkaClient.SendDataAsync(
                    AppConfig.LdapConnectorTopic,
                    dsRequest,
                    _customerName);
            }
            
            Logger.Log(LogLevel.Debug, default(EventId),
                new CustomerLogEvent($"SendDeletedSyncEntitiesRequestAsync | Deleted sync entities were published to {AppConfig.LdapConnectorTopic} topic, customer: {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                null, CustomerLogEvent.Formatter);

        }
        catch (Exception exc)
        {
            Logger.Log(LogLevel.Error, default(EventId),
                new CustomerLogEvent($"SendDeletedSyncEntitiesRequestAsync error for customer {_customerName}", null)
                    .WithProperty("customerName", _customerName),
                exc, CustomerLogEvent.Formatter);

        }

    }

    
    /// <summary>
    /// Maps one entity and attaches its properties by scanning the dictionary for a key equal to
    /// LdapUniqueId. When no key matches, FirstOrDefault returns a default pair whose Value is
    /// null, so Properties ends up null.
    /// </summary>
    private DsEntity AttachProperties(LdapEntityDto entity, IDictionary<string, Dictionary<string, string>> properties)
    {
        
        var dsEntity = _mapper.Map<DsEntity>(entity);

        dsEntity.Properties = properties.FirstOrDefault(x => x.Key == entity.LdapUniqueId).Value;    

        return dsEntity;
    }


    
}
