/*
 * Converts LDAP sync results into the DsEntity and DsSyncEntity shapes with AutoMapper and
 * publishes them to a message broker for one customer through IKafkaWorker. Each public method
 * maps its input, calls SendDataToBroker with the customer name fixed at construction and an
 * opcode that labels the payload, and then writes a Debug log entry. Any exception from mapping or
 * sending is caught and logged at Error level, not rethrown, so the returned task completes
 * normally whether or not the data went out. Beyond the injected mapper, broker worker and
 * customer name, the methods share no state, so no call order is required.
 */
using AuditService.Client;
using Microsoft.Extensions.Logging;
using BravaTia.Auth;
using BravaTia.Cloud.RestApi.Models;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Dal;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;
using Consts = BravaTia.DirectorySyncModels.Consts;
using BravaTia.Microservices;
using BravaTia.ApiModels;
using System.Collections.Generic;
using BravaTia.Ldap.Models.LdapModels;
using AutoMapper;
using BravaTia.DirectorySyncModels.Classes;

namespace BravaTia.Ldap.Service.Workers;

/// <summary>
/// Logger, which every method here writes to, comes from BaseWorker.
/// </summary>
public class ExternalVendorsWorker : BaseWorker
{
    /// <summary>
    /// Each outgoing payload goes through this, always paired with _customerName and an opcode from
    /// Consts.Opcodes.
    /// </summary>
    public readonly IKafkaWorker _kafkaWorker;
    private readonly IMapper _mapper;
    /// <summary>
    /// This is set once per instance, so a worker only publishes for one customer. It is also
    /// attached to every log event as the customerName property.
    /// </summary>
    private readonly string _customerName;

    public ExternalVendorsWorker(ILogger<ExternalVendorsWorker> logger, ILdapServiceAppConfig appConfig, IKafkaWorker kafkaWorker, string customerName, IMapper mapper) :
        base(logger, appConfig)
    {
        _kafkaWorker = kafkaWorker;
        _customerName = customerName;
        _mapper = mapper;
    }

    /// <summary>
    /// Sends the structure result of a sync job to the broker
    /// </summary>
    public async Task SendStructureResultRequestAsync(BravaTia.Ldap.Models.Class.SyncJobData jobData, SyncStructureResult structureResult)
    {
        try
        {
            // ToList maps each collection eagerly, inside the try, so a mapping failure is logged
            // rather than deferred to serialization. A null collection on structureResult throws
            // from Select and ends up in the catch.
            var newEntities = structureResult.NewEntities.Select(x => _mapper.Map<DsEntity>(x)).ToList();
            var changedEntities = structureResult.ChangedEntities.Select(x => _mapper.Map<DsEntity>(x)).ToList();
            var changedSyncEntities = structureResult.ChangedSyncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();
            var deletedSyncEntities = structureResult.DeletedSyncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();

            var request = new DsStructureResultRequest()
            {
                JobId = jobData.JobId,
                SyncStructureResult = new DsSyncStructureResult()
                {
                    NewEntities = newEntities,
                    ChangedEntities = changedEntities,
                    ChangedSyncEntities = changedSyncEntities,
                    DeletedSyncEntities = deletedSyncEntities,
                    EntitiesUpdatedProperties = structureResult.EntitiesUpdatedProperties,
                    JobData = _mapper.Map<BravaTia.DirectorySyncModels.Classes.SyncJobData>(structureResult.JobData)
                },
                Sync = _mapper.Map<BravaTia.DirectorySyncModels.Classes.SyncDef>(jobData.SyncDefData)
            };

            // The send is awaited before logging, so the Debug message appears only after
            // SendDataToBroker completes without throwing.
            await _kafkaWorker.SendDataToBroker(_customerName, request, Consts.Opcodes.StructureResult);
            Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent("SendStructureResultRequestAsync | The structure result was sent to the customer: " + _customerName)
                .WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
        }
        catch (Exception e)
        {
            // Only the failure is logged. Callers get no signal that the request was lost.
            Logger.Log(LogLevel.Error, default(EventId), new CustomerLogEvent("SendStructureResultRequestAsync error for customer " + _customerName)
                .WithProperty("customerName", _customerName), e, CustomerLogEvent.Formatter);
        }
    }

    /// <summary>
    /// New entities sending
    /// </summary>
    public async Task SendNewEntitiesRequestAsync(IList<LdapEntityDto> entities, IDictionary<string, Dictionary<string, string>> properties)
    {
        try
        {
            // Unlike the sync-entity methods, each entity also receives its own property
            // dictionary through AttachProperties.
            var newEntities = entities.Select(x => AttachProperties(x, properties)).ToList();
            await _kafkaWorker.SendDataToBroker(_customerName, newEntities, Consts.Opcodes.NewEntities);
            Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent("SendNewEntitiesRequestAsync | The new entities were sent to the customer: " + _customerName)
                .WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
        }
        catch (Exception ex)
        {
            Logger.Log(LogLevel.Error, default(EventId), new CustomerLogEvent("SendNewEntitiesRequestAsync error for customer " + _customerName)
                .WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
        }
    }

    /// <summary>
    /// Changed entities sending
    /// </summary>
    public async Task SendChangedEntitiesRequestAsync(IList<LdapEntityDto> entities, IDictionary<string, Dictionary<string, string>> properties)
    {
        try
        {
            // Mapping is the same as for new entities. Only the opcode tells the receiver these
            // are changes.
            var changedEntities = entities.Select(x => AttachProperties(x, properties)).ToList();
            await _kafkaWorker.SendDataToBroker(_customerName, changedEntities, Consts.Opcodes.ChangedEntities);
            Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent("SendChangedEntitiesRequestAsync | The changed entities were sent to the customer: " + _customerName)
                .WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
        }
        catch (Exception ex)
        {
            Logger.Log(LogLevel.Error, default(EventId), new CustomerLogEvent("SendChangedEntitiesRequestAsync error for customer " + _customerName)
                .WithProperty("customerName", _customerName), ex, CustomerLogEvent.Formatter);
        }
    }

    /// <summary>
    /// Changed sync entities sending
    /// </summary>
    public async Task SendChangedSyncEntitiesRequestAsync(IList<LdapSyncEntityDto> syncEntities)
    {

        try
        {
            // Sync entities carry no property dictionary, so they are mapped directly.
            var changedSyncEntities = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();
            await _kafkaWorker.SendDataToBroker(_customerName, changedSyncEntities, Consts.Opcodes.ChangedSyncEntities);
            Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent("SendChangedSyncEntitiesRequestAsync | The changed sync entities were sent to the customer: " + _customerName)
                .WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
        }
        catch (Exception e)
        {
            Logger.Log(LogLevel.Error, default(EventId), new CustomerLogEvent("SendChangedSyncEntitiesRequestAsync error for customer " + _customerName)
                .WithProperty("customerName", _customerName), e, CustomerLogEvent.Formatter);
        }
    }

    /// <summary>
    /// Deleted sync entities sending
    /// </summary>
    public async Task SendDeletedSyncEntitiesRequestAsync(IList<LdapSyncEntityDto> syncEntities)
    {
        try
        {
            var deletedSyncEntities = syncEntities.Select(x => _mapper.Map<DsSyncEntity>(x)).ToList();
            // The payload has the same shape as changed sync entities. Only the
            // DeletedSyncEntities opcode tells them apart.
            await _kafkaWorker.SendDataToBroker(_customerName, deletedSyncEntities, Consts.Opcodes.DeletedSyncEntities);
            Logger.Log(LogLevel.Debug, default(EventId), new CustomerLogEvent("SendDeletedSyncEntitiesRequestAsync | The deleted sync entities were sent to the customer: " + _customerName)
                .WithProperty("customerName", _customerName), null, CustomerLogEvent.Formatter);
        }
        catch (Exception e)
        {
            Logger.Log(LogLevel.Error, default(EventId), new CustomerLogEvent("SendDeletedSyncEntitiesRequestAsync error for customer " + _customerName)
                .WithProperty("customerName", _customerName), e, CustomerLogEvent.Formatter);
        }
    }

    /// <summary>
    /// Maps the entity and attaches its properties
    /// </summary>
    private DsEntity AttachProperties(LdapEntityDto entity, IDictionary<string, Dictionary<string, string>> properties)
    {
        // The entity is mapped first, and then Properties is set, replacing whatever the mapper
        // put there.
        var newEntity = _mapper.Map<DsEntity>(entity);
        // FirstOrDefault scans the entries and compares with string ==, which is ordinal and
        // case-sensitive whatever comparer the dictionary uses. With no match, the default
        // KeyValuePair gives a null Value. For example, keys "a" and "b" with LdapUniqueId "c"
        // leave Properties null. A null properties argument throws here.
        newEntity.Properties = properties.FirstOrDefault(x => x.Key == entity.LdapUniqueId).Value;
        return newEntity;
    }
}
