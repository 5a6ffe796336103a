/*
 * Exposes the service's configuration endpoints under api/system/config: reading the current and
 * security settings, testing Jalderen, UGS and database connectivity, listing databases on a
 * server, uploading a certificate, and saving the general, database, auth and notification
 * sections. Most actions first validate their input with a validator and return the validation
 * errors before the worker is reached. They then delegate to ILdapServiceConfigWorker and map its
 * HasError flag to either an error response or a success result. Apart from its injected
 * dependencies the controller keeps no state, so actions can be called in any order.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Authorization;
using BravaTia.Ldap.Service.Validators;
using BravaTia.Ldap.Service.Validators.Config;
using DbNamesResponseDto = BravaTia.Ldap.Models.DTOs.LdapServiceConfigs.DbNamesResponseDto;

namespace BravaTia.Ldap.Service.Controllers.SystemApi
{
    /// <summary>
    /// The class-level authorization attribute covers every action below; SaveAuthSection stacks a
    /// second one and GetSecurityProperties is additionally marked AllowAnonymous.
    /// </summary>
    [LdapServiceAuthorization]
    [Route("api/system/config")]
    public class ConfigController : BaseController
    {
        /// <summary>
        /// All reading, testing and saving of configuration happens in the worker; the actions only
        /// validate, call it and translate its response.
        /// </summary>
        private readonly ILdapServiceConfigWorker _worker;
        /// <summary>
        /// Each validator is injected for specific actions; the notification validator is instead
        /// constructed inside SaveNotificationsConfig.
        /// </summary>
        private readonly LdapServiceSaveGeneralConfigValidator _saveGeneralConfigValidator;
        private readonly JalderenConnectionValidator _jalderenValidator;
        private readonly LdapServiceSaveDbConfigValidator _saveDbValidator;
        private readonly GetDbNamesFromServerConfigValidator _dbNamesConfigValidator;
        private readonly UploadConfigCertificateValidator _uploadConfigCertificateValidator;
        private readonly DssChangedCheckValidator _dssChangedCheckValidator;

        public ConfigController(ILdapServiceConfigWorker worker,
            LdapServiceSaveGeneralConfigValidator saveGeneralConfigValidator, JalderenConnectionValidator jalderenValidator,
            LdapServiceSaveDbConfigValidator saveDbValidator, GetDbNamesFromServerConfigValidator dbNamesConfigValidator,
            UploadConfigCertificateValidator uploadConfigCertificateValidator, DssChangedCheckValidator dssChangedCheckValidator)
        {
            _worker = worker;
            _saveGeneralConfigValidator = saveGeneralConfigValidator;
            _jalderenValidator = jalderenValidator;
            _saveDbValidator = saveDbValidator;
            _dbNamesConfigValidator = dbNamesConfigValidator;
            _uploadConfigCertificateValidator = uploadConfigCertificateValidator;
            _dssChangedCheckValidator = dssChangedCheckValidator;
        }

        [HttpPatch("general")]
        [ProducesResponseType(200, Type = typeof(GenericResponse))]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(GenericResponse))]
        public async Task<IActionResult> UpdateGeneralConfig([FromBody] LdapServiceGeneralConfigDto config)
        {
            // An invalid DTO returns here, so SaveGeneralConfigAsync is never called with input
            // that failed validation.
            if (!_saveGeneralConfigValidator.IsServiceConfigDtoValid(config, out var validationResults))
                return GetErrorResponse(validationResults);

            var response = await _worker.SaveGeneralConfigAsync(config);
            // On success the worker's whole response object is returned as the 200 body.
            return response.HasError ? GetErrorResponse(response) : Ok(response);
        }

        [HttpGet("jalderen/check")]
        [ProducesResponseType(200, Type = typeof(JalderenTestConnectionResponse))]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> JalderenConnectionCheck([FromQuery] JalderenConnectionServiceConfigDto serviceConfigDto)
        {
            if (!_jalderenValidator.IsServiceConfigDtoValid(serviceConfigDto, out var validationResults))
                return GetErrorResponse(validationResults);

            var response = await _worker.TestJalderenConnectionAsync(serviceConfigDto);
            // A failed connection test is reported as an explicit 400, and a passing test returns
            // 204 with no body, dropping the worker's response.
            return response.HasError ? GetErrorResponse(response, StatusCodes.Status400BadRequest) : NoContent();
        }

        [HttpGet("ugs/check")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> UgsConnectionCheck([FromQuery] JalderenConnectionServiceConfigDto serviceConfigDto)
        {
            if (!_jalderenValidator.IsServiceConfigDtoValid(serviceConfigDto, out var validationResults))
                return GetErrorResponse(validationResults);

            var response = await _worker.TestConnectivityUgsAsync(serviceConfigDto);

            // Reuses the Jalderen validator because both checks take the same DTO type; failures
            // map to 400 and success to 204.
            return response.HasError ? GetErrorResponse(response, StatusCodes.Status400BadRequest) : NoContent();
        }

        [HttpGet("db/check")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(503, Type = typeof(ErrorResponse))]
        public IActionResult CheckDbConfig([FromQuery] LdapServiceDbConfigDto dbConfigDto)
        {
            // Same validator and DTO as UpdateDbConfig, but the second argument is false here and
            // true in UpdateDbConfig; that flag is the only difference in how the two validate.
            if(!_saveDbValidator.IsDtoValid(dbConfigDto, false, out var validationResult))
                return GetErrorResponse(validationResult);

            // Unlike the other checks this worker call is synchronous, so the request thread waits
            // for the connection attempt.
            var response = _worker.CheckDbConnection(dbConfigDto);

            // A failed database connection is returned with an explicit 400; success is 204 with
            // no body.
            return !response.HasError ? NoContent() : GetErrorResponse(response, StatusCodes.Status400BadRequest);
        }

        [HttpPatch("db")]
        [ProducesResponseType(204)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> UpdateDbConfig([FromBody] LdapServiceDbConfigDto dbConfigDto)
        {
            // Passing true selects the validator's save-time rules, as opposed to the false passed
            // by CheckDbConfig.
            if (!_saveDbValidator.IsDtoValid(dbConfigDto, true, out var validationResults))
                return GetErrorResponse(validationResults);

            var response = await _worker.SaveDbConfigAsync(dbConfigDto);

            // A successful save returns 204; only failures carry a body.
            return !response.HasError ? NoContent() : GetErrorResponse(response);
        }

        /// <summary>
        /// The leading ~/ discards the class route prefix, so this action answers at
        /// api/security/configure rather than under api/system/config.
        /// </summary>
        [HttpPut("~/api/security/configure")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        [OpenedOnPremiseAuthorization]
        public async Task<IActionResult> SaveAuthSection([FromBody] ConfigureAuthRequest configureAuthRequest)
        {
            // No validator runs for this request; the body goes straight to the worker.
            var response = await _worker.SaveAuthSectionAsync(configureAuthRequest);
            return !response.HasError ? Ok() : GetErrorResponse(response);
        }

        [HttpGet]
        [ProducesResponseType(200, Type= typeof(Models.Config.LdapServiceConfig))]
        [ProducesResponseType(500, Type = typeof(LdapServiceConfigResponse))]
        public IActionResult GetConfig()
        {
            // The argument true differs from the false that DbUpgradeController passes when it
            // loads the same config; only the Config part of the response is returned on success.
            var response = _worker.GetCurrentConfig(true);

            return !response.HasError ? Ok(response.Config) : GetErrorResponse(response);
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("security-properties")]
        [ProducesResponseType(200, Type = typeof(Models.Config.LdapServiceConfig))]
        [ProducesResponseType(500, Type = typeof(LdapServiceConfigResponse))]
        public IActionResult GetSecurityProperties()
        {
            // Unlike GetConfig, the whole worker response object is returned as the 200 body.
            var response = _worker.GetSecurityProperties();

            return !response.HasError ? Ok(response) : GetErrorResponse(response);
        }

        [HttpPost("db-names")]
        [ProducesResponseType(200, Type = typeof(IList<string>))]
        [ProducesResponseType(500,Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetDbNamesFromServer([FromBody] DbListRequest dbListRequest)
        {
            // The request is validated before any server is contacted to list databases.
            if(!_dbNamesConfigValidator.IsDtoValid(dbListRequest, out var validationResults))
                return GetErrorResponse(validationResults);

            DbNamesResponseDto response = await _worker.GetDbNamesFromServer(dbListRequest);

            // Success returns only the list of names; a failure to list them is sent as 503.
            return !response.HasError ? Ok(response.Items) : GetErrorResponse(response, StatusCodes.Status503ServiceUnavailable);
        }

        [HttpPost("upload-certificate")]
        [ProducesResponseType(201, Type = typeof(object))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> UploadConfigCertificate([FromForm] IFormFile certificate)
        {
            // The uploaded file is checked by the certificate validator before the worker stores
            // it.
            if (!_uploadConfigCertificateValidator.IsCertificateValid(certificate, out var validationResults))
                return GetErrorResponse(validationResults);

            CertificatePathResponseDto response = await _worker.UploadConfigCertificate(certificate);

            // On success the response is 201 with the Location header set to the stored
            // certificate path and a body of the form { Path = ... }.
            return !response.HasError ? Created(response.CertificatePath, new { Path = response.CertificatePath }) : GetErrorResponse(response);
        }

        [HttpGet("dss-changed-check")]
        [ProducesResponseType(200, Type = typeof(bool))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> DssChangedCheck([FromQuery] JalderenConnectionServiceConfigDto config)
        {
            // This validator is asynchronous and returns a result object with IsValid, rather than
            // the bool plus out parameter the other validators use.
            var validationResults = await _dssChangedCheckValidator.IsDtoValidAsync(config);
            if (!validationResults.IsValid)
            {
                return GetErrorResponse(validationResults);
            }

            DssChangedResponse response = await _worker.HasDssChangedCheck(config);

            // The body is just the SameGuid boolean from the worker's response.
            return !response.HasError ? Ok(response.SameGuid) : GetErrorResponse(response);
        }

        [HttpPut("notifications")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> SaveNotificationsConfig(Models.DTOs.Configs.NotificationsConfigDto notificationsConfigDto)
        {
            // A fresh validator is created for each call instead of being injected like the
            // others.
            var validator = new NotificationConfigDtoValidator();
            var validationResult = validator.Validate(notificationsConfigDto);
            if (!validationResult.IsValid)
                return GetErrorResponse(validationResult);

            var response = await _worker.SaveNotificationConfigAsync(notificationsConfigDto);
            return !response.HasError ? Ok() : GetErrorResponse(response);
        }

        [HttpGet("notifications")]
        [ProducesResponseType(200, Type = typeof(Models.Config.NotificationConfig))]
        [ProducesResponseType(400, Type = typeof(ErrorResponse))]
        [ProducesResponseType(500, Type = typeof(ErrorResponse))]
        public async Task<IActionResult> GetNotificationsConfig()
        {
            // Only the Config part of the worker's response is returned on success.
            var response = await _worker.GetNotificationConfigAsync();
            return !response.HasError ? Ok(response.Config) : GetErrorResponse(response);
        }
    }
}
