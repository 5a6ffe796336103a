/*
 * Wraps the server's HTTP API behind typed async calls, each building an endpoint path or body,
 * sending it through the shared HttpManager and handing back its ServiceResult, usually after
 * logging a count or id. Methods that take a username first resolve it to a numeric id through
 * UserService and fail early when no id is found. Project creation and assignment ask the
 * authentication provider on each call which endpoint family to use. GetServerConfig alone
 * bypasses HttpManager with its own named HttpClient, and GetAgentPolicies, GetServerConfig and
 * GetVendorNames turn failures into defaults or failure results instead of passing them through.
 */
using Microsoft.Extensions.Caching.Memory;
using BravaTia.Shared;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models.Pagination;
using BravaTia.Shared.Models.Server.Requests;
using Microsoft.AspNetCore.Authentication;
using BravaTia.Shared.Models.Config.Responses;
using BravaTia.Shared.Models;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.Server;
using BravaTia.Shared.Models.Server.Responses;
using BravaTia.Shared.Models.XML;
using BravaTia.Shared.Models.Config.Requests;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;

namespace BravaTia.EUS.Services
{
    public sealed class ServerCommunicator : IServerCommunicator
    {
        /// <summary>
        /// Used only by GetServerConfig, which needs a named client carrying the configured request
        /// timeout rather than the HttpManager pipeline.
        /// </summary>
        private readonly IHttpClientFactory _clientFactory;
        /// <summary>
        /// Queried on every CreateNewProject and AssignProject call to choose between the plain and
        /// the eus endpoint; the answer is never cached here.
        /// </summary>
        private readonly IAuthenticationProvider _authenticationProvider;

        private ILogger Logger { get; }
        private IHttpManager HttpManager { get; }
        private IUserService UserService { get; }

        public ServerCommunicator(ILogger logger, IHttpManager httpManager, IUserService userService, IHttpClientFactory clientFactory, IAuthenticationProvider authenticationProvider)
        {
            Logger = logger;
            HttpManager = httpManager;
            UserService = userService;
            _clientFactory = clientFactory;
            _authenticationProvider = authenticationProvider;
        }

        public async Task<ServiceResult<PaginatedResponse<LicenseRepositoryModel>>> GetLicenseRepositoryAsync(LicenseRepositoryRequest request)
        {
            // The request is interpolated straight into the URL, so the query string is whatever
            // its ToString returns.
            var features = await HttpManager.GetJsonAsync<PaginatedResponse<LicenseRepositoryModel>>($"features/totalusage?{request}");
            // The null-conditional chain lets a failed call, which may carry no Data, log a null
            // count instead of throwing; the result is returned unchanged either way.
            Logger.Info(FunctionalPart.General, "Got License Repository, count: ", features?.Data?.Data?.Count);

            return features;
        }

        public async Task<ServiceResult<PaginatedResponse<LicenseUsageModel>>> GetLicenseInUseAsync(LicenseUsageRequest request)
        {
            var features = await HttpManager.GetJsonAsync<PaginatedResponse<LicenseUsageModel>>($"features/usage?{request}");
            Logger.Info(FunctionalPart.General, "Got License Usage, count:", features?.Data?.Data?.Count, request.FeatureId);

            return features;
        }

        public async Task<ServiceResult<UserDetailsResponse>> GetUserDetailsAsync(int userId)
        {
            var details = await HttpManager.GetJsonAsync<UserDetailsResponse>($"users/{userId}");
            Logger.Debug(FunctionalPart.General, "Got user details:", details?.Data?.User?.UserName);

            return details;
        }

        public async Task<ServiceResult<UserDenialsResponse>> GetDenialsUsersAsync(TimeFrame timeFrame, string username)
        {
            // Resolves the name through UserService's per-customer cache; a null id means the user
            // was not found even after a refresh, or that the lookup threw.
            var userId = await UserService.GetUserId(username);
            if (userId == null)
            {
                // An unknown user is reported as a failure with status 500 and the server is never
                // queried, so callers see the same shape as an HTTP failure.
                return ServiceResult<UserDenialsResponse>
                    .Create()
                    .FailResult($"Unknown username {username}", HttpStatusCode.InternalServerError);
            }

            // TimeFrame is sent as its integer value and SortBy is fixed at 1; both go into the
            // query string with the resolved id.
            var denialsResult = await HttpManager.GetJsonAsync<UserDenialsResponse>($"denials/user?TimeFrame={(int)timeFrame}&UserId={userId}&SortBy=1");
            Logger.Info(FunctionalPart.General, "Got denials:", denialsResult?.Data?.Activity?.Count, username);

            return denialsResult;
        }

        public async Task<ServiceResult<ProjectsResponse>> GetProjects(string username)
        {
            // Same id resolution and early failure as GetDenialsUsersAsync; only the endpoint and
            // response type differ.
            var userId = await UserService.GetUserId(username);
            if (userId == null)
            {
                return ServiceResult<ProjectsResponse>
                    .Create()
                    .FailResult($"Unknown username {username}", HttpStatusCode.InternalServerError);
            }

            var projects = await HttpManager.GetJsonAsync<ProjectsResponse>($"projects/userprojects?userId={userId}");
            Logger.Info(FunctionalPart.General, "Got projects:", projects?.Data?.Data?.Count, username);

            return projects;
        }

        public async Task<ServiceResult<ProjectsSettingsResponse>> GetProjectSettings()
        {
            var projectsSettings = await HttpManager.GetJsonAsync<ProjectsSettingsResponse>("projects/config");
            Logger.Info(FunctionalPart.General, "Got projects settings:", projectsSettings?.Data?.ProjectsSettings.ToString());

            return projectsSettings;
        }

        public async Task<ServiceResult<AgentPolicies>> GetAgentPolicies()
        {
            var agentPoliciesResult = await HttpManager.GetJsonAsync<AgentPolicies>("general-config/agent-policy");
            // Unlike most calls here, a failed fetch is not passed on: the caller always receives
            // a successful result.
            if (!agentPoliciesResult.Success)
            {
                // Fallback policies: open-folder links disabled and the server status query
                // hidden, while the ArcGIS level setting stays visible; status OK hides the
                // failure from callers, leaving only the warning log.
                agentPoliciesResult = ServiceResult<AgentPolicies>
                    .Create()
                    .SuccessResult(new AgentPolicies
                        {
                            AgentDisableOpenFolderLinks = true,
                            AgentHideServerStatusQuery = true,
                            AgentHideSetArcGisLevel = false,
                        },
                        HttpStatusCode.OK);
                Logger.Warning(FunctionalPart.General, "Failed getting Agent policies. Returning default", agentPoliciesResult.Data.ToString());
                return agentPoliciesResult;
            }

            Logger.Info(FunctionalPart.General, "Got Agent policies:", agentPoliciesResult?.ToString());
            return agentPoliciesResult;
        }

        public async Task<ServiceResult<CreateProjectResponse>> CreateNewProject(string projectName)
        {
            DateTime currentDate = DateTime.Now;
            // End of the same calendar day one year on: midnight of today, plus one year, plus one
            // day, minus one tick, so a project created at 14:00 on any day ends at
            // 23:59:59.9999999 on that day next year; from 29 February, AddYears lands on 28
            // February.
            DateTime sameDayInNextYear = currentDate.Date.AddYears(1).AddDays(1).AddTicks(-1);

            var projectRequest = new CreateProjectRequest
            {
                ProjectName = projectName.Trim(),
                StartDate = currentDate,
                EndDate = sameDayInNextYear,
                CreatedDate = currentDate,
                AllocatedTime = 0,
                Priority = 0,
                PercentDone = 0
            };

            var isPersonalDashboardToken = await _authenticationProvider.IsPersonalDashboardToken();
            // A personal dashboard token posts to projects, any other token to projects/eus;
            // AssignProject makes the same choice.
            var endpoint = isPersonalDashboardToken ? "projects" : "projects/eus"; 

            // The request is serialized with Json.NET here only for the debug log entry.
            Logger.Debug(FunctionalPart.General, "CreateNewProject", JsonConvert.SerializeObject(projectRequest));
            var newProjectResponse = await HttpManager.PostJsonAsync<CreateProjectResponse, CreateProjectRequest>(endpoint, projectRequest);
            Logger.Info(FunctionalPart.General, "Got new project Id:", newProjectResponse?.Data, projectName);

            return newProjectResponse;
        }

        public async Task<ServiceResult<LicenseActivityResponse>> GetLicenseActivityByUserAsync(TimeFrame timeFrame, string username)
        {
            var userId = await UserService.GetUserId(username);
            if (userId == null)
            {
                return null;
            }

            // Same query shape as the denials call: integer TimeFrame, resolved UserId and SortBy
            // fixed at 1.
            var licenseActivityByUser = await HttpManager.GetJsonAsync<LicenseActivityResponse>($"features/useractivity?TimeFrame={(int)timeFrame}&UserId={userId}&SortBy=1");
            Logger.Info(FunctionalPart.General, "Got license's user activity by user:", licenseActivityByUser?.Data?.Activity.Count);

            return licenseActivityByUser;
        }

        public async Task<ServiceResult<ArcGisFeatureAvailabilityResponse>> GetArcGisFeaturesAvailabilityAsync(List<FeatureVendorServer> featureVendorServers)
        {
            // Posts the vendor/server list as the JSON body; GetArcGisServerNameAsync posts the
            // same body to the same features/by-vendor endpoint and differs only in the type the
            // response is read as.
            var featureAvailabilityByVendor = await HttpManager.PostJsonAsync<ArcGisFeatureAvailabilityResponse, List<FeatureVendorServer>>("features/by-vendor", featureVendorServers);

            return featureAvailabilityByVendor;
        }

        public async Task<ServiceResult<ArcGisServerResponse>> GetArcGisServerNameAsync(List<FeatureVendorServer> featureVendorServers)
        {
            var featureAvailabilityByVendor = await HttpManager.PostJsonAsync<ArcGisServerResponse, List<FeatureVendorServer>>("features/by-vendor", featureVendorServers);

            return featureAvailabilityByVendor;
        }

        public async Task<ServiceResult<ProjectAssigneesResponse>> AssignProject(int userId, int newProjectId)
        {
            // The server model takes a list of user ids; this call always assigns exactly one
            // user, wrapped in a one-element collection.
            var projectAssignModel = new ProjectAssignModel
            {
                UserIDs = [userId],
                ProjectId = newProjectId
            };

            var isPersonalDashboardToken = await _authenticationProvider.IsPersonalDashboardToken();
            // Endpoint chosen by token type as in CreateNewProject: projects/AssignProject or its
            // /eus variant.
            var endpoint = isPersonalDashboardToken ? "projects/AssignProject" : "projects/AssignProject/eus";

            return await HttpManager.PostJsonAsync<ProjectAssigneesResponse, ProjectAssignModel>(endpoint, projectAssignModel);
        }

        public async Task<ServiceResult<AdminRoleCheckResponse>> HasAdminRole(string userName)
        {
            // The only call here that sets useApiKey and uses a full service path instead of a
            // short resource path; the username travels in the request body.
            return await HttpManager.PostJsonAsync<AdminRoleCheckResponse, AdminRoleCheckRequest>("BravaTia.Server.Services/AdminAPI/web/IsUserInAdminRole", new AdminRoleCheckRequest(userName), useApiKey: true);
        }

        public async Task<ServiceResult<ProjectsUsageForUserResponse>> GetAllProjectsUsageForUser(ProjectUsageForUserRequest request)
        {
            return await HttpManager.GetJsonAsync<ProjectsUsageForUserResponse>($"projects/user-projects-usage?userId={request.UserId}&timeFrame={request.TimeFrame}");
        }

        /// <summary>
        /// Takes the timeout and settings from the passed config rather than from HttpManager, and
        /// converts any thrown exception into a failure result with status 500 and the exception
        /// message.
        /// </summary>
        public async Task<ServiceResult<ConfigResponse>> GetServerConfig(IConfig eusConfig)
        {
            Logger.Info(FunctionalPart.General, "Start GetServerConfig settings request");
            // Creates a client from the factory's named registration on each call, with
            // eusConfig.ServerRequestTimeout applied through WithTimeout.
            var client = _clientFactory.CreateClient("HttpClientWithUntrustedSSL").WithTimeout(eusConfig.ServerRequestTimeout);

            try
            {
                var response = await client.LoadSecurityServiceSettings(eusConfig);
                return ServiceResult<ConfigResponse>
                    .Create()
                    .SuccessResult(response, HttpStatusCode.OK);
            }
            catch (Exception e)
            {
                Logger.Error(FunctionalPart.General, e.Message);
                return ServiceResult<ConfigResponse>
                    .Create()
                    .FailResult(e.Message, HttpStatusCode.InternalServerError);
            }
        }

        public async Task<ServiceResult<List<string>>> GetVendorNames()
        {
            Logger.Info(FunctionalPart.General, "Start GetVendorNames request");
            try
            {
                var serverResult = await HttpManager.GetJsonAsync<ServerBaseResponse<List<string>>>("vendors/names");
                Logger.Info(FunctionalPart.General, $"GetVendorNames: Response: {serverResult}");
                // serverResult.Data.Data is dereferenced without checking Success; if the call
                // returned no Data the resulting exception is caught below and becomes a failure
                // with status 500.
                return ServiceResult<List<string>>
                    .Create()
                    .SuccessResult(serverResult.Data.Data, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                Logger.Error(FunctionalPart.General, "GetVendorNames request failed. \n Error: " + ex.Message);
                return ServiceResult<List<string>>
                    .Create()
                    .FailResult(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        public async Task<ServiceResult<ServerBaseResponse<LicenseServersLookupResponse[]>>> GetLicenseServersLookup(LicenseServersLookupRequest request)
        {
            // Returned as received, still wrapped in ServerBaseResponse, unlike GetVendorNames
            // which unwraps the inner list.
            var response = await HttpManager.GetJsonAsync<ServerBaseResponse<LicenseServersLookupResponse[]>>($"license-servers/list?{request}");
            return response;
        }

        public async Task<ServiceResult<PaginatedResponse<PooledFeatureLookupResponse>>> GetPooledFeatureLookup(PooledFeatureLookupRequest request)
        {
            var response = await HttpManager.GetJsonAsync<PaginatedResponse<PooledFeatureLookupResponse>>($"features/pooled-lookup?{request}");
            return response;
        }

        public async Task<ServiceResult<string>> GetWorkstations(ULMMessageRoot request)
        {
            // Sends the XML rendering of the message root through HttpManager's raw POST and
            // returns the response body as an unparsed string; WorkstationsService does the
            // parsing.
            return await HttpManager.PostAsync(request.ToXML());
        }

        public async Task<ServiceResult<LookupResponse>> GetProductsLookup()
        {
            return await HttpManager.GetJsonAsync<LookupResponse>("products/lookup");
        }
    }
}
