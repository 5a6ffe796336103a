/*
 * Serves the EUS configuration API: the feature configuration, per-user settings page permissions,
 * SSL, security and named user license usage settings, ArcGIS level defaults, and a mobile QR code
 * URL. Every action logs the request and then makes one IConfigService call, passing the header
 * username wherever the service takes one. BaseController.GetActionResult turns the returned
 * ServiceResult into the response. No action builds a status code itself, so every status,
 * including the declared 400 and 403, comes from the ServiceResult or from the attributes on the
 * action.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Shared.Config;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Config;
using BravaTia.Shared.Models.Config.Requests;
using BravaTia.Shared.Models.Config.Responses;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace BravaTia.EUS.Controllers
{
    [Route("api/v{v:apiVersion}/config")]
    [ApiVersion("1.0")]
    public class ConfigController : BaseController
    {
        /// <summary>
        /// Both dependencies are set once in the constructor and only read afterwards; the
        /// controller holds no other state, so concurrent requests share only these services.
        /// </summary>
        private readonly ILogger _logger;
        private readonly IConfigService _configService;

        public ConfigController(ILogger logger, IConfigService configService)
        {
            _logger = logger;
            _configService = configService;
        }

        /// <summary>
        /// [BravaTia.EUS]
        /// Gets the available features configuration for EUS.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(200, Type = typeof(EusConfig))]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetConfig()
        {
            // Neither this action nor the class carries [Authorize], unlike every other action
            // here, and no username is passed to the service.
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: GetConfig");
            var result = await _configService.GetConfig();
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        /// Sets the EUS security configuration, including encryption of OAuth secret, in order to authenticate with Identity Provider identity API.
        /// </summary>
        [HttpPut("securityConfig")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(typeof(SettingsChangedResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateSecurityConfig([FromHeader][Required] string username, [FromBody] SecurityConfigRequest request)
        {
            // Only the fact of the call is logged; the request, which per the summary includes the
            // OAuth secret, is not written to the log.
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: UpdateSecurityConfig");
            // Unlike the SSL update, which binds form fields, this request is read from the JSON
            // body, while the username comes from a header.
            var result = await _configService.UpdateSecurityConfig(username, request);
            return GetActionResult(result);
        }

        /// <summary>
        /// [BravaTia.EUS]
        /// Gets the settings page permissions of the requesting user.
        /// </summary>
        [HttpGet("settingsPermissions")]
        [Authorize]
        [ProducesResponseType(200, Type = typeof(SettingsPagePermissions))]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetSettingsPagePermissions([FromHeader][Required] string username)
        {
            _logger.Info(FunctionalPart.Configuration, $"RECEIVED: Get Settings Page Permissions, requested by user - {username}");
            // Permissions are computed for the username in the header, so the response varies with
            // the requesting user.
            var result = await _configService.GetSettingsPagePermissions(username);
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        /// Gets the current SSL settings from settings file (if any) and the current server certificate. 
        /// </summary>
        [HttpGet("sslConfig")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(200, Type = typeof(SslSettingsResponse))]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetSslConfig([FromHeader][Required] string username)
        {
            _logger.Info(FunctionalPart.Configuration, $"RECEIVED: Get SSL Config, requested by user - {username}");
            // Reading SSL settings also passes the header username to the service, just as the SSL
            // update below does.
            var result = await _configService.GetSslSettings(username);
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        /// Sets the SSL settings (if provided) in the settings file
        /// </summary>
        [HttpPut("sslConfig")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(typeof(SettingsChangedResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateSslConfig([FromHeader][Required] string username, [FromForm] NewSslSettingsRequest settings)
        {
            // The settings object is interpolated through its ToString result, so what reaches the
            // log depends on how NewSslSettingsRequest formats itself.
            _logger.Info(FunctionalPart.Configuration, $"RECEIVED: Update SSL Config, requested by user - {username}, new SSL config - {settings}");
            // [FromForm] means the new settings arrive as form fields rather than a JSON body,
            // unlike the other updates in this controller.
            var result = await _configService.UpdateSslSettings(username, settings);
            return GetActionResult(result);
        }

        /// <summary>
        /// [BravaTia.EUS]
        /// Gets the named user license usage sampling configuration values.
        /// </summary>
        [HttpGet("namedUserLicenseUsageConfig")]
        [Authorize]
        [ProducesResponseType(200, Type = typeof(NamedUserLicenseUsageSettingsResponse))]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public IActionResult GetNamedUserLicenseUsageConfig()
        {
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: Get named user license usage Config");
            // GetNamedUserLicenseUsageSettings returns its ServiceResult directly rather than a
            // task, so this action needs no await and takes no username.
            var result = _configService.GetNamedUserLicenseUsageSettings();
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        /// Sets the named user license usage sampling configuration values.
        /// </summary>
        [HttpPut("namedUserLicenseUsageConfig")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(typeof(SettingsChangedResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateNamedUserLicenseUsageConfig([FromHeader][Required] string username, [FromBody] NamedUserLicenseUsageSettingsRequest settings)
        {
            // Unlike the SSL log line, the settings are serialized with System.Text.Json, so every
            // public property of the request appears in the log.
            _logger.Info(FunctionalPart.Configuration, $"RECEIVED: Update named user license usage Config, requested by user - {username}," + JsonSerializer.Serialize(settings));
            var result = await _configService.UpdateNamedUserLicenseUsageSettings(username, settings);
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        /// Updates the ArcGIS feature availability and associates the selected ArcGIS feature(s) with their respective BravaTia location types.
        /// </summary>
        [HttpPut("arcgis-defaults")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(typeof(AdminArcGisLevelSettingsResponse), StatusCodes.Status204NoContent)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateArcGisLevelConfig([FromHeader][Required] string username, [FromBody] AdminArcGisLevelSettingsRequest settings)
        {
            // Declared to answer 204 on success; when the ServiceResult carries NoContent,
            // GetActionResult sends no body whatever its Data holds.
            _logger.Info(FunctionalPart.Configuration, $"RECEIVED: Update ArcGIS Level Config, requested by user - {username}, new SSL config - {settings}");
            // Shares the arcgis-defaults route with the GET below, which per its summary returns
            // the persisted settings this call writes.
            var result = await _configService.SetArGisLevelLocation(username, settings);
            return GetActionResult(result);
        }

        /// <summary>
        /// [On Premise Only]
        ///Returns the persisted ServerLevel and ArcGIS Settings
        /// </summary>
        [HttpGet("arcgis-defaults")]
        [Authorize]
        [OnPremOnly]
        [ProducesResponseType(typeof(AdminArcGisLevelSettingsResponse), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetPersistedArcGisLevelLocation()
        {
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: Get persisted ArcGIS level location");
            // No username is passed, so every caller who passes the attributes above receives the
            // same persisted settings.
            var result = _configService.GetPersistedArcGisLevelLocation();
            return GetActionResult(result);
        }

        /// <summary>
        /// [BravaTia.EUS]
        /// Gets an URL with a QR code image in it.
        /// </summary>
        [HttpGet("mobile-qr")]
        [Authorize]
        [ProducesResponseType(typeof(string), StatusCodes.Status200OK)]
        [ProducesResponseType(typeof(ValidationErrorResponse), StatusCodes.Status400BadRequest)]
        [ProducesResponseType(typeof(string), StatusCodes.Status403Forbidden)]
        [ProducesResponseType(typeof(string), StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetQrCode([FromHeader][Required] string username, [Required][FromQuery] string path)
        {
            // Only the call itself is logged; neither the username nor the requested path is
            // recorded.
            _logger.Info(FunctionalPart.Configuration, "RECEIVED: GetQrCode");
            // path is bound from the query string, as in mobile-qr?path=x, and is passed to the
            // service unchanged. With [ApiController], a request missing path or the username
            // header is rejected with 400 before this call.
            var result = await _configService.GetQrCode(username, path);
            return GetActionResult(result);
        }

    }
}
