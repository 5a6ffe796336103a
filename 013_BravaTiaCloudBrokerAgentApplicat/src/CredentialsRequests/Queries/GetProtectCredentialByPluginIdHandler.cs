/*
 * Returns the protected credential data for a credential ID as a ProtectCredentialsDto through
 * MediatR, following the same steps as the plugin-based handler but starting from the ID in the
 * request. Handle first confirms the credential exists in the persistor, then
 * GetProtectedDataByIdAsync loads all protected records and picks the one with that ID, and
 * AutoMapper builds the result. A missing credential or record logs a warning and returns null
 * rather than throwing, so callers must treat null as not found.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.Logging;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

/// <summary>
/// Handler for processing requests to get protect credentials by id.
/// </summary>
public class GetProtectCredentialByPluginIdHandler : IRequestHandler<GetProtectCredentialByPluginIdQuery, ProtectCredentialsDto>
{
    private IPersistorService _persistorService;
    private IMapper _mapper;
    private IProtectedDataService _protectedDataService;
    private ILogger<GetProtectCredentialByPluginIdHandler> _logger;

    /// <summary>
    ///     constractor.
    /// </summary>
    /// <param name="persistorService">persistor service</param>
    /// <param name="mapper">mapper object</param>
    /// <param name="protectedDataService">protected data service</param>
    /// <param name="logger">logger instance</param>
    public GetProtectCredentialByPluginIdHandler(
        IPersistorService persistorService, 
        IMapper mapper, 
        IProtectedDataService protectedDataService,
        ILogger<GetProtectCredentialByPluginIdHandler> logger)
    {
        _persistorService = persistorService;
        _mapper = mapper;
        _protectedDataService = protectedDataService;
        _logger = logger;
    }

    /// <summary>
    /// process get protect credentials by id request.
    /// </summary>
    /// <param name="request">request with credential id</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>protect credentials</returns>
    public async Task<ProtectCredentialsDto> Handle(GetProtectCredentialByPluginIdQuery request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Getting protected credentials by ID: {CredentialId}", request.Id);
        
        _logger.LogDebug("Verifying credential exists in database, ID: {CredentialId}", request.Id);
        // Only presence matters here: a null credential ends the request with null, and the entity
        // is not used further.
        var credential = _persistorService.GetCredentialById(request.Id);
        if (credential == null)
        {
            _logger.LogWarning("Credential not found in database, ID: {CredentialId}", request.Id);
            return null;
        }

        _logger.LogDebug("Loading protected data for credential ID: {CredentialId}", request.Id);
        // The same request.Id is used for both lookups, so the credential and its protected record
        // are tied only by sharing this ID.
        var protectedData = await GetProtectedDataByIdAsync(request.Id, cancellationToken);
        
        // An Id of zero or below counts as missing, so a request with Id 0 returns null even when
        // a protected record with Id 0 exists.
        if (protectedData == null || protectedData.Id <= 0)
        {
            _logger.LogWarning("No protected data found for credential ID: {CredentialId}", request.Id);
            return null;
        }
        
        _logger.LogInformation("Successfully retrieved protected credentials for ID: {CredentialId}", request.Id);
        // The DTO is mapped from the protected record alone, not from the credential loaded above.
        return _mapper.Map<ProtectCredentialsDto>(protectedData);
    }

    /// <summary>
    /// Gets protected data for a specific credential by ID.
    /// </summary>
    /// <param name="id">The credential ID</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>Protected data or null if not found</returns>
    private async Task<ProtectedCredentialData> GetProtectedDataByIdAsync(int id, CancellationToken cancellationToken)
    {
        // Exceptions, including cancellation of the token, are logged as errors and returned as
        // null, the same result the caller gets for a missing record.
        try
        {
            _logger.LogDebug("Fetching all protected data to find credential ID: {CredentialId}", id);
            var protectedDataList = await _protectedDataService.GetProtectedDataAsync(cancellationToken);
            
            // The list is not null-checked here; a null list throws on Count, is caught below, and
            // also yields null but is logged as an error.
            if (protectedDataList.Count == 0)
            {
                _logger.LogWarning("No protected data available");
                return null;
            }
            
            // Linear search over the whole list; with duplicate IDs the first match in list order
            // wins.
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
            // The exception is kept in the log entry with the ID, since the caller only receives
            // null and cannot see why the lookup failed.
            _logger.LogError(ex, "Error retrieving protected data for credential ID: {CredentialId}", id);
            return null;
        }
    }
}
