/*
 * Client contract for the remote server. It covers license repository, usage, user details,
 * activity and denials; projects, their settings, creation and assignment; and ArcGIS feature
 * availability and server name for a list of feature, vendor and server entries. It also covers
 * agent policies, the admin role check, project usage, server config, vendor names, license server
 * and pooled feature lookups, workstations and products. Every member is asynchronous and wraps
 * its payload in ServiceResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Config.Responses;
using BravaTia.Shared.Models.Pagination;
using BravaTia.Shared.Models.Server;
using BravaTia.Shared.Models.Server.Requests;
using BravaTia.Shared.Models.Server.Responses;
using BravaTia.Shared.Models.XML;

namespace BravaTia.Shared.DI;

public interface IServerCommunicator
{
    Task<ServiceResult<PaginatedResponse<LicenseRepositoryModel>>> GetLicenseRepositoryAsync(LicenseRepositoryRequest request);
    Task<ServiceResult<PaginatedResponse<LicenseUsageModel>>> GetLicenseInUseAsync(LicenseUsageRequest request);
    Task<ServiceResult<UserDetailsResponse>> GetUserDetailsAsync(int userId);
    Task<ServiceResult<LicenseActivityResponse>> GetLicenseActivityByUserAsync(Enums.TimeFrame timeFrame, string username);
    Task<ServiceResult<UserDenialsResponse>> GetDenialsUsersAsync(Enums.TimeFrame timeFrame, string username);
    Task<ServiceResult<ProjectsResponse>> GetProjects(string username);
    Task<ServiceResult<ProjectsSettingsResponse>> GetProjectSettings();
    Task<ServiceResult<CreateProjectResponse>> CreateNewProject(string projectName);
    Task<ServiceResult<ArcGisFeatureAvailabilityResponse>> GetArcGisFeaturesAvailabilityAsync(List<FeatureVendorServer> featureVendorServers);
    Task<ServiceResult<ArcGisServerResponse>> GetArcGisServerNameAsync(List<FeatureVendorServer> featureVendorServers);
    Task<ServiceResult<ProjectAssigneesResponse>> AssignProject(int userId, int newProjectId);
    Task<ServiceResult<AgentPolicies>> GetAgentPolicies();
    Task<ServiceResult<AdminRoleCheckResponse>> HasAdminRole(string userName);
    Task<ServiceResult<ProjectsUsageForUserResponse>> GetAllProjectsUsageForUser(ProjectUsageForUserRequest request);
    /// <summary>
    /// Takes the whole IConfig, so the implementation can read any of its settings when building
    /// the request.
    /// </summary>
    Task<ServiceResult<ConfigResponse>> GetServerConfig(IConfig eusConfig);
    Task<ServiceResult<List<string>>> GetVendorNames();

    /// <summary>
    /// Here the array arrives wrapped in ServerBaseResponse, unlike the matching
    /// ILicenseRepositoryService method.
    /// </summary>
    Task<ServiceResult<ServerBaseResponse<LicenseServersLookupResponse[]>>> GetLicenseServersLookup(
        LicenseServersLookupRequest request);
    
    Task<ServiceResult<PaginatedResponse<PooledFeatureLookupResponse>>> GetPooledFeatureLookup(PooledFeatureLookupRequest request);
    /// <summary>
    /// Takes a ULMMessageRoot request and returns the reply as a raw string, not as a typed model.
    /// </summary>
    Task<ServiceResult<string>> GetWorkstations(ULMMessageRoot request);
    Task<ServiceResult<LookupResponse>> GetProductsLookup();
}
