/*
 * Resolves a plugin name to the stored protected credential data for that plugin and returns it as
 * a ProtectCredentialsDto through MediatR. Handle turns the name into a PluginType, takes the
 * first credential the persistor lists for that type, looks it up again by ID, and then asks
 * GetProtectedDataByIdAsync for the protected record with the same ID. Each missing or invalid
 * step logs a warning and returns null instead of throwing, so callers must treat null as not
 * found.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

/// <summary>
/// Handler for processing requests to get protect credentials by plugin.
/// </summary>
public class GetProtectCredentialByPluginHandler : IRequestHandler<GetProtectCredentialByPluginQuery, ProtectCredentialsDto>
{
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;
    private readonly IProtectedDataService _protectedDataService;
    private readonly ILogger<GetProtectCredentialByPluginHandler> _logger;

    /// <summary>
    ///     constructor.
    /// </summary>
    /// <param name="persistorService">persistor service</param>
    /// <param name="mapper">mapper object</param>
    /// <param name="protectedDataService">protected data service</param>
    /// <param name="logger">logger instance</param>
    public GetProtectCredentialByPluginHandler(
        IPersistorService persistorService, 
        IMapper mapper, 
        IProtectedDataService protectedDataService,
        ILogger<GetProtectCredentialByPluginHandler> logger)
    {
        _persistorService = persistorService;
        _mapper = mapper;
        _protectedDataService = protectedDataService;
        _logger = logger;
    }

    /// <summary>
    /// processes the credentialsResponsewith plugin request.
    /// </summary>
    /// <param name="request">request with plugin type</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>credentialsResponse requested</returns>
    public async Task<ProtectCredentialsDto> Handle(GetProtectCredentialByPluginQuery request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Getting protected credentials for plugin: {PluginName}", request.PlugInName);
        
        // If the name does not parse to a PluginType, no lookup is made and the request ends with
        // null.
        if(!request.PlugInName.TryGetEnumBy<PluginType>(out PluginType type))
        {
            _logger.LogWarning("Invalid plugin name: {PluginName}", request.PlugInName);
            return null;
        }

        _logger.LogDebug("Retrieving credentials for plugin type: {PluginType}", type);
        var credentials = _persistorService.GetCredentialsByPlugin(type);
        // An empty list for the plugin type ends the request with null before any further lookup.
        if (credentials.Count == 0)
        {
            _logger.LogWarning("No credentials found for plugin type: {PluginType}", type);
            return null;
        }

        // Only the first credential of the list is used; any further credentials stored for the
        // same plugin type are ignored. The null check covers a list whose first entry is null.
        var credential = credentials.FirstOrDefault();
        if (credential == null)
        {
            _logger.LogWarning("First credential is null for plugin type: {PluginType}", type);
            return null;
        }

        _logger.LogDebug("Verifying credential exists in database, ID: {CredentialId}", credential.Id);
        // Looking the credential up again by its ID serves as an existence check: a null result
        // ends the request, and only the ID, not this entity, is used afterwards.
        var dbCredential = _persistorService.GetCredentialById(credential.Id);
        if (dbCredential == null)
        {
            _logger.LogWarning("Credential not found in database, ID: {CredentialId}", credential.Id);
            return null;
        }

        _logger.LogDebug("Loading protected data for credential ID: {CredentialId}", credential.Id);
        var protectedData = await GetProtectedDataByIdAsync(credential.Id, cancellationToken);
        
        // A record with Id zero or below counts as missing. For example, a credential with Id 0
        // can match a protected record with Id 0 in the helper, yet this check still returns null.
        if (protectedData == null || protectedData.Id <= 0)
        {
            _logger.LogWarning("No protected data found for credential ID: {CredentialId}", credential.Id);
            return null;
        }

        _logger.LogInformation("Successfully retrieved protected credentials for plugin: {PluginName}, ID: {CredentialId}", 
            request.PlugInName, credential.Id);

        // AutoMapper builds the DTO from the protected record, not from the credential entities
        // loaded above.
        return _mapper.Map<ProtectCredentialsDto>(protectedData);
    }

    /// <summary>
    /// Gets protected data for a credential using the protected data service.
    /// </summary>
    /// <param name="id">The credential ID</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>Protected data or null if not found</returns>
    private async Task<ProtectedCredentialData> GetProtectedDataByIdAsync(int id, CancellationToken cancellationToken)
    {
        // Any exception, including an OperationCanceledException from the cancellation token, is
        // logged and turned into null, so the caller sees a failure the same way as a missing
        // record.
        try
        {
            _logger.LogDebug("Fetching all protected data to find credential ID: {CredentialId}", id);
            // Every protected record is fetched and the match is found in memory, so the work
            // grows with the total number of stored records, not with the one requested.
            var protectedDataList = await _protectedDataService.GetProtectedDataAsync(cancellationToken);
            
            if (protectedDataList == null || protectedDataList.Count == 0)
            {
                _logger.LogWarning("No protected data available");
                return null;
            }
            
            // With several records sharing the ID, the first in list order wins; no match returns
            // null, which the caller rejects.
            var result = protectedDataList.FirstOrDefault(x => x.Id == id);
            
            if (result == null)
            {
                _logger.LogWarning("Protected data not found for credential ID: {CredentialId}", id);
            }
            else
            {
                _logger.LogDebug("Found protected data for credential ID: {CredentialId}", id);
            }
            
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error retrieving protected data for credential ID: {CredentialId}", id);
            return null;
        }
    }
}
