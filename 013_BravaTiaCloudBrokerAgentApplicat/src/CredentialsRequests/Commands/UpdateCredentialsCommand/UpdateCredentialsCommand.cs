/*
 * Handles a MediatR command that replaces a stored credential and validates its input. The handler
 * checks that the id exists, maps the command onto a Credential, saves it, and then publishes the
 * change. Publishing either schedules a scan inquiry job or marks the credential disabled and
 * removes its job. In both cases it announces an asset event. The validator requires a plugin
 * type, a credential object and an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Jobs;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Workers;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialsCommand;

public record UpdateCredentialsCommand : CredentialsDto, IRequest
{
    /// <summary>
    /// The id is not taken from or written to the JSON body, so other code must set it on the
    /// command before sending it.
    /// </summary>
    [JsonIgnore]
    public int Id { get; set; }
}

public class UpdateCredentialsHandler : BaseCredentialsExtensions, IRequestHandler<UpdateCredentialsCommand>
{
    private readonly IPersistorService _persistorService;
    private readonly IPluginScanDataInquiryJob _pluginScanDataInquiry;
    private readonly IAssetManagementEventsWorker _assetManagementEventsWorker;
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPluginSyncStatusWorker _pluginSyncStatusWorker;
    private const string CaseSensitive = "*****";

    public UpdateCredentialsHandler(IServiceProvider serviceProvider, IMapper mapper, IOptions<PluginsSettings> pluginsSettings, IPersistorService persistorService, IPluginScanDataInquiryJob pluginScanDataInquiry, IAssetManagementEventsWorker assetManagementEventsWorker, IServiceRequestSettings serviceRequest, IPluginSyncStatusWorker pluginSyncStatusWorker) : base(serviceProvider, mapper, pluginsSettings)
    {
        _persistorService = persistorService;
        _pluginScanDataInquiry = pluginScanDataInquiry;
        _assetManagementEventsWorker = assetManagementEventsWorker;
        _serviceRequest = serviceRequest;
        _pluginSyncStatusWorker = pluginSyncStatusWorker;
    }

    public async Task Handle(UpdateCredentialsCommand request, CancellationToken cancellationToken)
    {
        try
        {
            // Checking existence first means an unknown id throws NotFoundException before
            // anything is mapped, saved or published.
            if (_persistorService.GetCredentialById(request.Id) == null)
            {
                throw new NotFoundException();
            }
            var credential = Mapper.Map<Credential>(request);
            // SampleRateOptions is copied explicitly after mapping, overriding whatever the mapper
            // produced for it.
            credential.SampleRateOptions = request.SampleRateOptions;
            // The owning customer comes from the current tenant, never from the request body.
            credential.Customer = _serviceRequest.TenantId;
            _persistorService.UpdateCredentialById(request.Id, credential);
            // Publishing runs after the save, so a failure while publishing leaves the updated
            // credential already stored.
            await PublishAsync(credential, cancellationToken);
        }
        catch (Exception)
        {
            throw;
        }
    }
    
    /// <summary>
    /// Uses the base class's GetCredentialObject to read the enabled flag and credential id that
    /// choose the branch below.
    /// </summary>
    private async Task PublishAsync(Credential credential, CancellationToken cancellationToken)
    {
        var credentialData = GetCredentialObject(credential);

        if (credentialData.IsEnabled)
        {
            await _pluginScanDataInquiry.AddJobAsync(credentialData.CredentialId, credential.SampleRateOptions,
                _serviceRequest.TenantId, cancellationToken);
        }
        else
        {
            await _pluginSyncStatusWorker.SetDisabledStatusAsync(credentialData.CredentialId, null, cancellationToken);
            await _pluginScanDataInquiry.DeleteJobAsync(credentialData.CredentialId, _serviceRequest.TenantId);
        }
        // The asset event is published in both branches, whether the credential is enabled or
        // disabled.
        await _assetManagementEventsWorker.PublishAssetEventAsync(cancellationToken);
    }
    
    /// <summary>
    /// Returns true when every compared property is equal in both dictionaries. For example, with
    /// Name "a" in both, it returns true; with "a" versus "b", it returns false.
    /// </summary>
    private static bool CheckCredentialValues(object initialCredential, object updatedCredential, Type type,
        IEnumerable<PropertyInfo> secretProperties)
    {
        var valuesMatching = false;

        // Both objects must implement IDictionary<string, object>, or the casts throw
        // InvalidCastException.
        var source = (IDictionary<string, object>)initialCredential;
        var sourceKvp = source.FirstOrDefault(kvp => kvp.Key == "ServiceId");
        if (sourceKvp.Key == null)
        {
            // An empty ServiceId is added to the source, changing the caller's dictionary, so the
            // source lookup below does not throw for that key.
            source.Add(new KeyValuePair<string, object>("ServiceId", ""));
        }
        var target = (IDictionary<string, object>)updatedCredential;

        // Properties whose type FullName is null are dropped too, because null == false evaluates
        // to false.
        foreach (var propName in type.GetProperties()
                     .Except(secretProperties)
                     .Where(property => property.PropertyType.FullName?.Contains(".BaseModels") == false)
                     .Select(x => x.Name).ToList())
        {
            // Either indexer throws KeyNotFoundException if a property name is missing from that
            // dictionary.
            var valueInitial = source[propName];
            var valueUpdated = target[propName];

            if (!Equals(valueInitial, valueUpdated))
            {
                valuesMatching = true;
            }
        }

        return !valuesMatching;
    }
}

public class UpdateCredentialsCommandValidator : AbstractValidator<UpdateCredentialsCommand>
{
    public UpdateCredentialsCommandValidator()
    {
        // With Stop, each rule ends at its first failure, so the Must check never runs on empty
        // credentials.
        RuleLevelCascadeMode = CascadeMode.Stop;

        RuleFor(x => x.PluginType).NotNull().IsInEnum();
        RuleFor(x => x.Credentials).NotEmpty().Must(x =>
        {
            // Reflection reads a ValueKind property, which yields null when the value is null or
            // has no such property, and the Must check then fails.
            var result =  x?.GetType().GetProperty("ValueKind")?.GetValue(x);
            return result == JsonValueKind.Object;
        }).WithMessage("Please fill correct object form for credentials.");
        RuleFor(x => x.Id).NotNull();
    }
}
