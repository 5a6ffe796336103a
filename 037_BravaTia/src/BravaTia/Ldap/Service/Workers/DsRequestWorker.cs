/*
 * Publishes directory entity changes for one customer to a Kafka topic as DsRequest messages. Each
 * public send method converts its input rows into DS models, splits them into batches of
 * DsRequestRowsBatchSize, and awaits one SendDataAsync per batch on DssTopic. LDAP entities get
 * their per-entity property maps attached, while sync entities are only mapped. The customer name,
 * mapper and SyncDef are fixed at construction and shared by every send, and the SyncDef flags are
 * copied into each request. Errors inside a send are logged and not rethrown.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Models.LdapModels;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Microservices.Responses;
using BravaTia.Microservices;
using BravaTia.DirectorySyncModels.Classes;
using BravaTia.DirectorySyncModels.Enums;
using BravaTia.Ldap.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using SyncDef = BravaTia.Ldap.Models.SyncDefinition.SyncDef;

namespace BravaTia.Ldap.Service.Workers
{
    /// <summary>
    /// Holds no state beyond its constructor arguments, so one instance can be used for several
    /// sends for the same customer and sync definition.
    /// </summary>
    public class DsRequestWorker : BaseWorker
    {
        /// <summary>
        /// Converts LdapEntityDto to DsEntity and LdapSyncEntityDto to DsSyncEntity.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Written into every request as CustomerId, passed to SendDataAsync with each request, and
        /// added to every log event.
        /// </summary>
        private readonly string _customerName;
        /// <summary>
        /// Read on every request to build DsAdditionalProperties.
        /// </summary>
        private readonly SyncDef _syncDef;

        public DsRequestWorker(ILogger<DsRequestWorker> logger,ILdapServiceAppConfig appConfig,string customerName,IMapper mapper,SyncDef syncDef)
            : base(logger, appConfig)
        {
            _customerName = customerName;
            _mapper = mapper;
            _syncDef = syncDef;
        }

        public async Task SendNewEntitiesRequestAsync(IList<LdapEntityDto> entities, IDictionary<string, Dictionary<string, string>> properties)
        {
            try
            {
                // ToList runs the mapping and property lookup once for all rows before batching,
                // so batches share the already converted objects.
                var convertedRows = entities.Select(x=> AttachProperties(x,properties)).ToList();
                // Each call creates its own client from the producer configuration; no client is
                // kept between calls.
                var kafkaClient = new KafkaClient(AppConfig.ProducerConfig, Logger);
                // The batch size from configuration sets how many rows each DsRequest carries.
                var listsByChunk = Utils.SplitToLists(convertedRows, AppConfig.DsRequestRowsBatchSize);
                foreach (var lst in listsByChunk)
                {
                    // Only the value '1' turns on SetAsDefaultGroup or SetAsDefaultProject; a
                    // SetDefaultGroup of '0' or any other character gives false.
                    var dsRequest = new DsRequest() 
                    { 
                        CustomerId = _customerName, 
                        RequestType = DsRequestType.NewEntities, 
                        DsEntities = lst, 
                        DsSyncEntities=null, 
                        DsAdditionalProperties=new DsAdditionalProperties() 
                        { 
                            SetAsDefaultGroup= _syncDef.SetDefaultGroup=='1', 
                            SetAsDefaultProject=_syncDef.SetDefaultProject=='1', 
                            ObjectsTypeToSync=_syncDef.ObjectsTypeToSync
                        } 
                    };

                    // Batches are awaited one after another, so they go out in order. If one send
                    // throws, the batches before it stay sent and the rest are skipped, and the
                    // catch below logs the error.
                    await kafkaClient.SendDataAsync(AppConfig.DssTopic, dsRequest, _customerName).ConfigureAwait(false);             
                }

                // Reached only after every batch was sent without an exception.
                Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent($"SendNewEntitiesRequestAsync | New entities were sent to Dss scan result topic, customer: {_customerName}").WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
                kafkaClient = null;
            }
            catch (Exception ex)
            {
                // The exception is logged with the customer name and then dropped, so the returned
                // task completes normally even when nothing was sent.
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent($"SendNewEntitiesRequestAsync error for customer {_customerName}").WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
            }
        }
        /// <summary>
        /// Same flow as SendNewEntitiesRequestAsync; only the request type differs, which lets the
        /// consumer tell updates from additions.
        /// </summary>
        public async Task SendChangedEntitiesRequestAsync(IList<LdapEntityDto> entities, IDictionary<string, Dictionary<string,string>> properties)
        {
            try
            {
                // Properties are looked up by each entity's LdapUniqueId, as for new entities.
                var convertedRows = entities.Select(x => AttachProperties(x, properties)).ToList();
                var kafkaClient = new KafkaClient(AppConfig.ProducerConfig, Logger);
                var listsByChunk = Utils.SplitToLists(convertedRows, AppConfig.DsRequestRowsBatchSize);

                foreach (var lst in listsByChunk)
                {
                    var dsRequest = new DsRequest() 
                    { 
                        CustomerId = _customerName, 
                        RequestType = DsRequestType.ChangedEntities, 
                        DsEntities = lst, 
                        DsSyncEntities=null,
                        DsAdditionalProperties=new DsAdditionalProperties() 
                        { 
                            SetAsDefaultGroup= _syncDef.SetDefaultGroup=='1', 
                            SetAsDefaultProject=_syncDef.SetDefaultProject=='1', 
                            ObjectsTypeToSync=_syncDef.ObjectsTypeToSync
                        } 
                    };
                    // The same order and partial-failure behaviour applies: earlier batches stay
                    // sent if a later one fails.
                    await kafkaClient.SendDataAsync(AppConfig.DssTopic, dsRequest, _customerName).ConfigureAwait(false);
                }

                Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent($"SendChangedEntitiesRequestAsync | Changed entities were sent to Dss scan result topic, customer: {_customerName}").WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
                kafkaClient = null;
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent($"SendChangedEntitiesRequestAsync error for customer {_customerName}").WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
            }
        }

        /// <summary>
        /// Sync entities carry no property maps, so they are only mapped. The rows go in
        /// DsSyncEntities, and DsEntities is left null.
        /// </summary>
        public async Task SendChangedSyncEntitiesRequestAsync(IList<LdapSyncEntityDto> syncEntities)
        {
            try
            {
                // Each LdapSyncEntityDto is mapped straight to a DsSyncEntity through the shared
                // mapper.
                var convertedRows = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();
                var kafkaClient = new KafkaClient(AppConfig.ProducerConfig, Logger);
                var listsByChunk = Utils.SplitToLists(convertedRows, AppConfig.DsRequestRowsBatchSize);

                foreach (var lst in listsByChunk)
                {
                    var dsRequest = new DsRequest()
                    {
                        CustomerId = _customerName,
                        RequestType = DsRequestType.ChangedSyncEntities,
                        DsEntities=null,
                        DsSyncEntities = lst,
                        DsAdditionalProperties=new DsAdditionalProperties() 
                        { 
                            SetAsDefaultGroup= _syncDef.SetDefaultGroup=='1', 
                            SetAsDefaultProject=_syncDef.SetDefaultProject=='1', 
                            ObjectsTypeToSync=_syncDef.ObjectsTypeToSync
                        }
                    };
                    // Each batch is sent as its own request with the ChangedSyncEntities type.
                    await kafkaClient.SendDataAsync(AppConfig.DssTopic, dsRequest, _customerName).ConfigureAwait(false);
                }

                Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent($"SendChangedSyncEntitiesRequestAsync | Changed sync entities were sent to Dss scan result topic, customer: {_customerName}").WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
                kafkaClient = null;
            }
            catch (Exception ex)
            {
                // As in the other send methods, the error is logged and not rethrown.
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent($"SendChangedSyncEntitiesRequestAsync error for customer {_customerName}").WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
            }
            
        }

        /// <summary>
        /// Mirrors SendChangedSyncEntitiesRequestAsync but tags each batch as DeletedSyncEntities,
        /// so the consumer removes rather than updates.
        /// </summary>
        public async Task SendDeletedSyncEntitiesRequestAsync(IList<LdapSyncEntityDto> syncEntities)
        {
            try
            {
                // Deletions are mapped the same way as changes.
                var convertedRows = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();
                var kafkaClient = new KafkaClient(AppConfig.ProducerConfig, Logger);
                var listsByChunk = Utils.SplitToLists(convertedRows, AppConfig.DsRequestRowsBatchSize);

                foreach (var lst in listsByChunk)
                {
                    var dsRequest = new DsRequest()
                    {
                        CustomerId = _customerName,
                        RequestType = DsRequestType.DeletedSyncEntities,
                        DsEntities = null,
                        DsSyncEntities = lst,
                        DsAdditionalProperties=new DsAdditionalProperties() 
                        { 
                            SetAsDefaultGroup= _syncDef.SetDefaultGroup=='1', 
                            SetAsDefaultProject=_syncDef.SetDefaultProject=='1', 
                            ObjectsTypeToSync=_syncDef.ObjectsTypeToSync
                        }
                    };
                    // Each batch is sent as its own request with the DeletedSyncEntities type.
                    await kafkaClient.SendDataAsync(AppConfig.DssTopic, dsRequest, _customerName).ConfigureAwait(false);
                }

                Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent($"SendDeletedSyncEntitiesRequestAsync | Deleted sync entities were sent to Dss scan result topic, customer: {_customerName}").WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
                kafkaClient = null;
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown.
                Logger.Log(LogLevel.Error, default(EventId),
                    new CustomerLogEvent($"SendDeletedSyncEntitiesRequestAsync error for customer {_customerName}").WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
            }
        }

        /// <summary>
        /// Maps one LDAP entity and attaches the property map whose key equals the entity's
        /// LdapUniqueId.
        /// </summary>
        private DsEntity AttachProperties(LdapEntityDto entity,IDictionary<string,Dictionary<string,string>> properties)
        {
            var result = _mapper.Map<DsEntity>(entity);
            // This is a linear scan with ordinal string equality. If no key matches,
            // FirstOrDefault returns a default KeyValuePair whose Value is null. For example, an
            // entity with id "u1" receives properties["u1"], while an id absent from the
            // dictionary leaves Properties null.
            result.Properties = properties.FirstOrDefault(x => x.Key == entity.LdapUniqueId).Value;
            return result;            
        }
    }
}
