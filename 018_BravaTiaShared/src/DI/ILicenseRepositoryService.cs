/*
 * Service contract for license data: paginated repository and in-use listings, user details by id,
 * per-user activity and denials within a TimeFrame, and lookups for license servers and pooled
 * features. Its signatures match those of IServerCommunicator, except that GetLicenseServersLookup
 * returns a plain array rather than one wrapped in ServerBaseResponse.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Pagination;
using BravaTia.Shared.Models.Server.Requests;
using BravaTia.Shared.Models.Server.Responses;

namespace BravaTia.Shared.DI;

public interface ILicenseRepositoryService
{
    Task<ServiceResult<PaginatedResponse<LicenseRepositoryModel>>> GetLicenseRepositoryAsync(LicenseRepositoryRequest request);
    Task<ServiceResult<PaginatedResponse<LicenseUsageModel>>> GetLicenseInUseAsync(LicenseUsageRequest request);
    Task<ServiceResult<UserDetailsResponse>> GetUserDetailsAsync(int userId);
    Task<ServiceResult<LicenseActivityResponse>> GetLicenseActivityByUserAsync(TimeFrame timeFrame, string username);
    Task<ServiceResult<UserDenialsResponse>> GetDenialsUsersAsync(TimeFrame timeFrame, string username);
    Task<ServiceResult<LicenseServersLookupResponse[]>> GetLicenseServersLookup(LicenseServersLookupRequest request);

    Task<ServiceResult<PaginatedResponse<PooledFeatureLookupResponse>>> GetPooledFeatureLookup(
        PooledFeatureLookupRequest request);
}
