/*
 * Thin pass-through over the server communicator for license repository, license usage, user
 * details, activity, denials and lookup queries. Each method awaits the matching communicator call
 * and, on failure, replaces its result with a new fail result whose message adds a context prefix
 * to the communicator's errors while keeping its HTTP status. Successful results are returned as
 * they are, except the license server lookup, which is unwrapped into a plain array.
 */
using System.Net;
using System.Threading.Tasks;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Pagination;
using BravaTia.Shared.Models.Server.Requests;

namespace BravaTia.EUS.Services;

public class LicenseRepositoryService : ILicenseRepositoryService
{
    /// <summary>
    /// The only dependency; every query is delegated to it, and this class keeps no other state.
    /// </summary>
    private readonly IServerCommunicator _serverCommunicator;

    /// <summary>
    /// The communicator is stored without a null check, so a null one fails only when the first
    /// query runs.
    /// </summary>
    public LicenseRepositoryService(IServerCommunicator serverCommunicator)
    {
        _serverCommunicator = serverCommunicator;
    }

    /// <summary>
    /// Gets the license repository
    /// </summary>
    /// <returns></returns>
    public async Task<ServiceResult<PaginatedResponse<LicenseRepositoryModel>>> GetLicenseRepositoryAsync(LicenseRepositoryRequest request)
    {
        var serverCommunicatorResult = await _serverCommunicator.GetLicenseRepositoryAsync(request);
        // On failure only the message is rebuilt; the status from the communicator, for example
        // 404, is carried over unchanged.
        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<PaginatedResponse<LicenseRepositoryModel>>.Create().FailResult($"Failed to get license repository: {serverCommunicatorResult.ErrorsToString()}",
                serverCommunicatorResult.HttpStatus);
        }

        // The communicator's result is returned as the same object, data and status included.
        return serverCommunicatorResult;
    }

    /// <summary>
    /// Gets the license in use
    /// </summary>
    public async Task<ServiceResult<PaginatedResponse<LicenseUsageModel>>> GetLicenseInUseAsync(LicenseUsageRequest request)
    {
        var serverCommunicatorResult = await _serverCommunicator.GetLicenseInUseAsync(request);

        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<PaginatedResponse<LicenseUsageModel>>.Create().FailResult($"Failed to get license in use: {serverCommunicatorResult.ErrorsToString()}",
                serverCommunicatorResult.HttpStatus);
        }

        return serverCommunicatorResult;
    }

    /// <summary>
    /// Gets the user details
    /// </summary>
    /// <returns></returns>
    public async Task<ServiceResult<UserDetailsResponse>> GetUserDetailsAsync(int userId)
    {
        // userId is passed straight through without range checks.
        var serverCommunicatorResult = await _serverCommunicator.GetUserDetailsAsync(userId);
        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<UserDetailsResponse>.Create().FailResult($"Failed to get user details: {serverCommunicatorResult.ErrorsToString()}", serverCommunicatorResult.HttpStatus);
        }

        return serverCommunicatorResult;
    }

    /// <summary>
    /// Gets the license activity by username
    /// </summary>
    public async Task<ServiceResult<LicenseActivityResponse>> GetLicenseActivityByUserAsync(TimeFrame timeFrame, string username)
    {
        // timeFrame and username are forwarded as given; an empty or null username is not rejected
        // here.
        var serverCommunicatorResult = await _serverCommunicator.GetLicenseActivityByUserAsync(timeFrame, username);

        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<LicenseActivityResponse>.Create().FailResult($"Failed to get license activity by username: {serverCommunicatorResult.ErrorsToString()}",
                serverCommunicatorResult.HttpStatus);
        }

        return serverCommunicatorResult;
    }

    /// <summary>
    /// Gets the denials by username
    /// </summary>
    public async Task<ServiceResult<UserDenialsResponse>> GetDenialsUsersAsync(TimeFrame timeFrame, string username)
    {
        // A failed denials query reports "Failed to get user denials" with the communicator's
        // errors appended.
        var serverCommunicatorResult = await _serverCommunicator.GetDenialsUsersAsync(timeFrame, username);

        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<UserDenialsResponse>.Create().FailResult($"Failed to get user denials: {serverCommunicatorResult.ErrorsToString()}",
                serverCommunicatorResult.HttpStatus);
        }

        return serverCommunicatorResult;
    }

    /// <summary>
    /// Unlike the other methods, this one changes the shape of a successful result.
    /// </summary>
    public async Task<ServiceResult<Shared.Models.Server.Responses.LicenseServersLookupResponse[]>> GetLicenseServersLookup(
        Shared.Models.Server.Requests.LicenseServersLookupRequest request)
    {
        var serverCommunicatorResult = await _serverCommunicator.GetLicenseServersLookup(request);

        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<Shared.Models.Server.Responses.LicenseServersLookupResponse[]>.Create()
                .FailResult($"Failed to get License Servers: {serverCommunicatorResult.ErrorsToString()}", serverCommunicatorResult.HttpStatus);
        }

        // Data.Data takes the inner array out of the communicator's payload, and the new result
        // always reports OK even if the communicator gave another success status.
        return ServiceResult<Shared.Models.Server.Responses.LicenseServersLookupResponse[]>.Create().SuccessResult(serverCommunicatorResult.Data.Data, HttpStatusCode.OK);
    }

    public async Task<ServiceResult<PaginatedResponse<Shared.Models.Server.Responses.PooledFeatureLookupResponse>>> GetPooledFeatureLookup(PooledFeatureLookupRequest request)
    {
        var serverCommunicatorResult = await _serverCommunicator.GetPooledFeatureLookup(request);

        if (!serverCommunicatorResult.Success)
        {
            return ServiceResult<PaginatedResponse<Shared.Models.Server.Responses.PooledFeatureLookupResponse>>.Create()
                .FailResult($"Failed to get pooled features: {serverCommunicatorResult.ErrorsToString()}", serverCommunicatorResult.HttpStatus);
        }

        // Pooled feature results keep their paginated wrapper, unlike the server lookup above.
        return serverCommunicatorResult;
    }
}
