/*
 * Exposes the dashboard's read endpoints and one license-release action under an authorized,
 * versioned route. Every action follows the same path. It logs a RECEIVED message under
 * FunctionalPart.AdministrationApp, awaits one call on an injected dependency, and hands the
 * resulting ServiceResult to GetActionResult from BaseController, which builds the HTTP response.
 * ServerCommunicator answers agent-policy and vendor-name requests, and LicenseRepositoryService
 * answers license, user, denial and lookup queries. The workstations and dashboard services cover
 * the workstation list and release requests. Actions keep no state of their own beyond the
 * injected dependencies, so no call order is required between them.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.EUS.Utils;
using BravaTia.Shared.DI;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Pagination;
using BravaTia.Shared.Models.Server.Requests;
using Asp.Versioning;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.Server.Responses;

namespace BravaTia.EUS.Controllers
{
    /// <summary>
    /// The route template puts the API version into the path, declared here as 1.0, and [Authorize]
    /// requires an authenticated caller for every action in the class.
    /// </summary>
    [ApiVersion("1.0")]
    [Authorize]
    [Route("api/v{v:apiVersion}/Dashboard")]
    public class DashboardController : BaseController
    {
        private readonly IConfig _config;
        /// <summary>
        /// Handles license release requests, the only action that goes through this service.
        /// </summary>
        private readonly IDashboardService _dashboardService;
        /// <summary>
        /// Supplies the full workstation list for the workstations endpoint.
        /// </summary>
        private readonly IWorkstationsService _workstationsService;
        /// <summary>
        /// These dependencies are held as get-only properties rather than readonly fields, but like
        /// the fields they are assigned once in the constructor and never replaced.
        /// </summary>
        private ILicenseRepositoryService LicenseRepositoryService { get; }
        private IServerCommunicator ServerCommunicator { get; }
        private ILogger Logger { get; }

        /// <summary>
        /// All dependencies arrive through dependency injection, and the constructor only stores
        /// them.
        /// </summary>
        public DashboardController(ILogger logger, IConfig config, ILicenseRepositoryService licenseRepositoryService,
            IDashboardService dashboardService, IServerCommunicator serverCommunicator,
            IWorkstationsService workstationsService)
        {
            Logger = logger;
            LicenseRepositoryService = licenseRepositoryService;
            ServerCommunicator = serverCommunicator;
            _config = config;
            _dashboardService = dashboardService;
            _workstationsService = workstationsService;
        }

        /// <summary>
        /// Agent policies come from ServerCommunicator rather than the license repository and are
        /// returned as AgentPolicies JSON.
        /// </summary>
        [HttpGet("agent-policies")]
        [Produces("application/json")]
        [ProducesResponseType(typeof(AgentPolicies), StatusCodes.Status200OK)]
        public async Task<IActionResult> GetAgentPolicies()
        {
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get Agent Policy");

            ServiceResult<AgentPolicies> serviceResult = await ServerCommunicator.GetAgentPolicies();

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Paging and filter values are bound from the query string into LicenseRepositoryRequest
        /// and forwarded unchanged, and the service returns one page of repository rows.
        /// </summary>
        [HttpGet("licenseRepository")]
        [ProducesResponseType(typeof(PaginatedResponse<LicenseRepositoryModel>), 200)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetLicenseRepositoryAsync([FromQuery] LicenseRepositoryRequest request)
        {
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get license Repository");

            ServiceResult<PaginatedResponse<LicenseRepositoryModel>> serviceResult =
                await LicenseRepositoryService.GetLicenseRepositoryAsync(request);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// This is the only query endpoint here that declares a 400 ValidationErrorResponse besides
        /// the 500 string error.
        /// </summary>
        [HttpGet("licenseInUse")]
        [ProducesResponseType(typeof(PaginatedResponse<LicenseUsageModel>), 200)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetLicenseInUseAsync([FromQuery] LicenseUsageRequest request)
        {
            // The feature id is passed as an extra logger argument so the entry shows which
            // feature was queried.
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get license usage by featureId", request.FeatureId);

            ServiceResult<PaginatedResponse<LicenseUsageModel>> serviceResult =
                await LicenseRepositoryService.GetLicenseInUseAsync(request);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Although it only reads data, this is a POST whose JSON body is a bare integer; for
        /// example, a body of 42 binds userId to 42.
        /// </summary>
        [HttpPost("user")]
        [ProducesResponseType(typeof(UserDetailsResponse), 200)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetUserDetailsAsync([Required, FromBody] int userId)
        {
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get user details by user Id", userId);

            ServiceResult<UserDetailsResponse> serviceResult = await LicenseRepositoryService.GetUserDetailsAsync(userId);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// The time frame is bound from form fields and the username from a request header named
        /// username, so a client sends a form POST carrying that header.
        /// </summary>
        [HttpPost("licenseActivity")]
        [ProducesResponseType(typeof(LicenseActivityResponse), 200)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetLicenseActivityByUserAsync(
            [Required, FromForm] TimeFrame timeFrame,
            [Required, FromHeader] string username)
        {
            // Both the username and the time frame go to the logger as extra arguments rather than
            // being interpolated into the message.
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get license activity by username", username, timeFrame);

            ServiceResult<LicenseActivityResponse> serviceResult =
                await LicenseRepositoryService.GetLicenseActivityByUserAsync(timeFrame, username);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Binding matches licenseActivity, with TimeFrame from the form and username from the
        /// header, and the service returns that user's denials for the period.
        /// </summary>
        [HttpPost("denials")]
        [ProducesResponseType(typeof(UserDenialsResponse), 200)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetDenialsUsersAsync(
            [Required, FromForm] TimeFrame timeFrame,
            [Required, FromHeader] string username)
        {
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: Get user denials by username", username, timeFrame);

            ServiceResult<UserDenialsResponse> serviceResult =
                await LicenseRepositoryService.GetDenialsUsersAsync(timeFrame, username);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Vendor names come from ServerCommunicator as a plain list of strings.
        /// </summary>
        [HttpGet("vendor-names")]
        [ProducesResponseType(typeof(List<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetVendorNames()
        {
            Logger.Info(FunctionalPart.AdministrationApp, "RECEIVED: GetVendorNames");

            ServiceResult<List<string>> serviceResult = await ServerCommunicator.GetVendorNames();

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// The service produces an array of LicenseServersLookupResponse, which is serialized as a
        /// JSON array.
        /// </summary>
        [HttpGet("license-servers-lookup")]
        [ProducesResponseType(typeof(LicenseServersLookupResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetLicenseServersLookup([FromQuery] LicenseServersLookupRequest request)
        {
            // The request object is interpolated into the message, so its ToString output decides
            // what the log shows.
            Logger.Info(FunctionalPart.AdministrationApp, $"RECEIVED: {nameof(GetLicenseServersLookup)}; Params: {request}");

            ServiceResult<LicenseServersLookupResponse[]> serviceResult =
                await LicenseRepositoryService.GetLicenseServersLookup(request);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// This query-bound lookup returns a paginated response, unlike the license-servers lookup
        /// above.
        /// </summary>
        [HttpGet("pooled-features-lookup")]
        [ProducesResponseType(typeof(PaginatedResponse<PooledFeatureLookupResponse>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetPooledFeatureLookup([FromQuery] PooledFeatureLookupRequest request)
        {
            Logger.Info(FunctionalPart.AdministrationApp, $"RECEIVED: {nameof(GetPooledFeatureLookup)}; Params: {request}");

            ServiceResult<PaginatedResponse<PooledFeatureLookupResponse>> serviceResult =
                await LicenseRepositoryService.GetPooledFeatureLookup(request);

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Takes no parameters and returns every workstation the workstations service reports.
        /// </summary>
        [HttpGet("workstations")]
        [ProducesResponseType(typeof(List<Workstation>), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetWorkstations()
        {
            Logger.Info(FunctionalPart.AdministrationApp, $"RECEIVED: {nameof(GetWorkstations)};");

            ServiceResult<List<Workstation>> serviceResult = await _workstationsService.GetAllWorkstations();

            return GetActionResult(serviceResult);
        }

        /// <summary>
        /// Success is declared as 204 with no body, and 400, 404 and 500 carry string errors; which
        /// one is returned depends on the ServiceResult from the dashboard service.
        /// </summary>
        [HttpPost("requestLicenseRelease")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(string), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status404NotFound)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> RequestLicenseRelease(ReleaseLicenseRequest releaseLicenseRequest)
        {
            // Both usernames are interpolated into the message, while the feature and product
            // names go to the logger as extra arguments.
            Logger.Info(FunctionalPart.AdministrationApp,
                $"RECEIVED: Request license release from the user {releaseLicenseRequest.RequestorUsername} " +
                $"to the user {releaseLicenseRequest.UsernameToReleaseLicense}",
                releaseLicenseRequest.FeatureName, releaseLicenseRequest.ProductName);

            // The whole request object is forwarded to the dashboard service unchanged.
            ServiceResult<string> serviceResult = await _dashboardService.RequestLicenseRelease(releaseLicenseRequest);

            return GetActionResult(serviceResult);
        }
    }
}
