/*
 * Creates or replaces the protected credential entry for one plugin type in the protected data
 * store. The request is validated, mapped to ProtectedCredentialData and tied to the existing
 * Credential of the same plugin type, which must already exist. The full protected list is loaded,
 * the entry for that plugin type is replaced or appended, and the whole list is written back.
 * Every failure leaves as a PluginException.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Exceptions;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddProtectCommand;

public class AddEditProtectHandler : IRequestHandler<AddEditProtectCommand>
{
    private readonly IMapper _mapper;
    private readonly IPersistorService _persistorService;
    private readonly ILogger<AddEditProtectHandler> _logger;
    private readonly IProtectedDataService _protectedDataService;

    public AddEditProtectHandler(IMapper mapper, IPersistorService persistorService, ILogger<AddEditProtectHandler> logger, IProtectedDataService protectedDataService)
    {
        _mapper = mapper;
        _persistorService = persistorService;
        _logger = logger;
        _protectedDataService = protectedDataService;
    }

    public async Task Handle(AddEditProtectCommand request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Starting to process protected credentials for plugin type: {PluginType}", request.PluginType);

        try
        {
            _logger.LogDebug("Validating request data for plugin type: {PluginType}", request.PluginType);
            ValidateData(request);

            var model = _mapper.Map<ProtectedCredentialData>(request);
            model.CreatedOn = DateTime.UtcNow;
            model.UpdatedOn = DateTime.UtcNow;

            _logger.LogDebug("Retrieving existing credentials for plugin type: {PluginType}", request.PluginType);
            var credentialList = _persistorService.GetCredentialsByPlugin(request.PluginType);
            // A protected entry can only be attached to an existing credential of the same plugin
            // type, so a null or empty list stops processing here.
            if (credentialList == null || credentialList.Count == 0)
            {
                _logger.LogError("Service data not found for plugin type: {PluginType}", request.PluginType);
                throw new PluginException($"Service data not present for plugin type '{request.PluginType}'");
            }

            // Because empty lists were rejected above, this throw happens only if the first stored
            // element is itself null; the first credential's Id is used for new entries.
            var credential = credentialList.FirstOrDefault() 
                ?? throw new PluginException($"Unable to retrieve credential for plugin type '{request.PluginType}'");

            _logger.LogDebug("Loading protected data from storage");
            // The whole protected list is loaded, changed in memory and written back below as one
            // unit.
            var protectData = await _protectedDataService.GetProtectedDataAsync(cancellationToken);
            _logger.LogDebug("Loaded {Count} protected credential entries", protectData.Count);

            _logger.LogDebug("Updating or adding protected data for plugin type: {PluginType}", model.PluginType);
            UpdateOrAddProtectedData(protectData, model, credential.Id);

            _logger.LogDebug("Writing protected data to storage");
            // A false result from the write is turned into a PluginException, so the caller always
            // sees a failed save as an exception.
            if (!await _protectedDataService.WriteProtectedDataAsync(protectData, cancellationToken))
            {
                _logger.LogError("Failed to save protected data for plugin type: {PluginType}", request.PluginType);
                throw new PluginException("Failed to save protected data");
            }

            _logger.LogInformation("Successfully processed protected credentials for plugin type: {PluginType}", request.PluginType);
        }
        catch (PluginException pluginEx)
        {
            _logger.LogError(pluginEx, "Plugin exception occurred while processing protected credentials for plugin type: {PluginType}", request.PluginType);
            // Rethrowing with throw keeps the original PluginException and its stack trace, so it
            // is not wrapped the way other exceptions are below.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unexpected error occurred while processing protected credentials for plugin type: {PluginType}", request.PluginType);
            // Other exceptions become a PluginException whose message is a fixed prefix followed
            // by the original message, without the original as its inner exception.
            throw new PluginException("An error occurred while processing protected credentials: " + ex.Message);
        }
    }

    /// <summary>
    /// Matches entries by PluginType only. Example: with a stored entry of PluginType A and Id 5, a
    /// model for A with Id 0 or 5 replaces it and keeps Id 5, a model for A with Id 7 throws, and a
    /// model for B is given credentialId and appended.
    /// </summary>
    private void UpdateOrAddProtectedData(List<ProtectedCredentialData> protectData, ProtectedCredentialData model, int credentialId)
    {
        // FindIndex returns the first match, so if several entries share a plugin type, only the
        // first is ever replaced.
        var existingEntryIndex = protectData.FindIndex(p => p.PluginType == model.PluginType);
        
        if (existingEntryIndex != -1)
        {
            var existingEntry = protectData[existingEntryIndex];
            
            // Validate ID match when updating existing entry
            if (existingEntry.Id != model.Id && model.Id != 0)
            {
                _logger.LogWarning("ID mismatch detected for plugin type: {PluginType}. Existing ID: {ExistingId}, Provided ID: {ProvidedId}", 
                    model.PluginType, existingEntry.Id, model.Id);
                throw new PluginException($"Protected data for plugin type '{model.PluginType}' already exists with a different ID. Existing ID: {existingEntry.Id}, Provided ID: {model.Id}");
            }
            
            _logger.LogDebug("Updating existing protected data entry for plugin type: {PluginType}, ID: {Id}", 
                model.PluginType, existingEntry.Id);
            
            // Preserve the existing ID and replace the entry
            model.Id = existingEntry.Id;
            protectData[existingEntryIndex] = model;
        }
        else
        {
            _logger.LogDebug("Adding new protected data entry for plugin type: {PluginType}, ID: {Id}", 
                model.PluginType, credentialId);
            model.Id = credentialId;
            protectData.Add(model);
        }
    }

    /// <summary>
    /// Checks run in this order: a blank user name or password first, then a missing AccountUrl
    /// where the plugin type requires one, then whether the plugin type supports protected
    /// credentials at all.
    /// </summary>
    private static void ValidateData(AddEditProtectCommand request)
    {
        if (string.IsNullOrWhiteSpace(request.UserName) || string.IsNullOrWhiteSpace(request.Password))
        {
            throw new PluginException("UserName and Password must not be blank");
        }

        var isAccountUrlAvailable = PluginOptionAttribute.IsAccountUrlAvailable(request.PluginType);

        if (isAccountUrlAvailable)
        {
            if (string.IsNullOrWhiteSpace(request.AccountUrl))
            {
                throw new PluginException("AccountUrl must not be blank for this plugin type");
            }
        }

        var isProtectedCredentialAvailable = PluginOptionAttribute.IsProtectedCredentialAvailable(request.PluginType);
        if (!isProtectedCredentialAvailable)
        {
            throw new PluginException($"Protected credentials are not supported for plugin type '{request.PluginType}'");
        }
    }
}
