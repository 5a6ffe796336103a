/*
 * Serves the settings endpoints: reads SSL, ArcGIS level, license-usage and client settings from
 * the injected IConfig, writes changes back through IConfig update methods, and builds a QR code
 * image for a link on the current host. Most reads and all writes are gated by CheckAdminRights,
 * which asks the server communicator whether the user has the admin role; callers treat a returned
 * result with no errors as permission granted. Each update method works out whether a restart is
 * needed by comparing the request with the current config before the update call, and passes
 * whether the environment is Development to that call. Results are ServiceResult values carrying
 * an HTTP status, and the update methods turn caught exceptions into 500 failures.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Net.Http.Headers;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models.Config;
using BravaTia.Shared.Models.Config.Requests;
using BravaTia.Shared.Models.Config.Responses;
using QRCoder;
using System.Net;

namespace BravaTia.EUS.Services;

public class ConfigService : IConfigService
{
    private readonly ILogger            _logger;
    /// <summary>
    /// Both the source of every setting read here and the writer of settings changes, so values
    /// read before an update call still hold the old settings.
    /// </summary>
    private readonly IConfig            _config;
    /// <summary>
    /// Used for the admin-role check and for fetching the server config that supplies the identity
    /// URL.
    /// </summary>
    private readonly IServerCommunicator _serverCommunicator;
    private readonly IWebHostEnvironment _environment;
    private readonly IUserService       _userService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public ConfigService(ILogger logger, IConfig config, IServerCommunicator serverCommunicator, 
        IWebHostEnvironment environment, IUserService userService, IHttpContextAccessor httpContextAccessor)
    {
        _logger = logger;
        _config = config;
        _serverCommunicator = serverCommunicator;
        _environment = environment;
        _userService = userService;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// When security is enabled only administrators get the SSL flag, and a failed check result
    /// (403 or the server's own error status) is returned unchanged.
    /// </summary>
    public async Task<ServiceResult<SslSettingsResponse>> GetSslSettings(string username)
    {
        if (_config.UseSecurity)
        {
            var checkAdminRights = await CheckAdminRights<SslSettingsResponse>(username);
            if (checkAdminRights.Errors.Count > 0) return checkAdminRights;
        }
        var response = new SslSettingsResponse(_config.UseSsl);
        return ServiceResult<SslSettingsResponse>.Create().SuccessResult(response, HttpStatusCode.OK);
    }

    public ServiceResult<AdminArcGisLevelSettingsResponse> GetPersistedArcGisLevelLocation()
    {
        // Stays null when the setting is blank or whitespace, so the response then carries no
        // default location.
        ArcGisLevelLocationType? defaultArcGisLevelLocation = null;
        if (!string.IsNullOrWhiteSpace(_config.DefaultArcGisLevelLocation))
        {
            // Enum.Parse is case-sensitive and throws on a name that is not a member; there is no
            // catch here, so such an exception reaches the caller.
            defaultArcGisLevelLocation = Enum.Parse<ArcGisLevelLocationType>(_config.DefaultArcGisLevelLocation);
        }
        var response = new AdminArcGisLevelSettingsResponse
        {
            DefaultArcGisLevelLocation = defaultArcGisLevelLocation,
            ProhibitUsersFromChangingArcGisLevel = _config.ProhibitUsersFromChangingArcGisLevel
        };

        return ServiceResult<AdminArcGisLevelSettingsResponse>.Create().SuccessResult(response, HttpStatusCode.OK);
    }

    public async Task<ServiceResult<SettingsChangedResponse>> UpdateSslSettings(string username, NewSslSettingsRequest settings)
    {
        if (_config.UseSecurity)
        {
            var checkAdminRights = await CheckAdminRights<SettingsChangedResponse>(username);
            if (checkAdminRights.Errors.Count > 0) return checkAdminRights;
        }

        // Log text only: names the uploaded certificate file when one is sent, otherwise gives the
        // HTTP hosting message.
        var test = settings.Certificate != null ? "Start uploading SSL certificate file " + settings.Certificate.FileName + " and overwriting settings.json" : "Setting unsecure hosting type (over HTTP)";
        // Worked out before the config update so it compares against the old values. It is true
        // when a certificate is uploaded, when none is uploaded while SSL is currently on, when
        // the password differs, or when UseSsl changes; for example SSL currently off, a request
        // with UseSsl false, no file and the same password gives false.
        var requiresRestart = settings.Certificate != null ||
                              (settings.Certificate == null && _config.UseSsl) ||
                             settings.CertificatePassword != _config.CertificatePassword ||
                             settings.UseSsl != _config.UseSsl;

        _logger.Info(FunctionalPart.Host, test);
        try
        {
            if (settings.Certificate != null)
            {
                // The folder is created first because FileStream cannot create missing
                // directories.
                if (!Directory.Exists(_config.CertificateFolderPath))
                {
                    Directory.CreateDirectory(_config.CertificateFolderPath);
                }

                // FileMode.Create replaces any existing file at CertificatePath; the await using
                // closes the stream at the end of this block, before the config update runs.
                await using var fileStream = new FileStream(_config.CertificatePath, FileMode.Create);
                await settings.Certificate.CopyToAsync(fileStream);
            }

            // Runs whether or not a file was uploaded, so a request without a certificate still
            // rewrites the SSL settings.
            await _config.UpdateSslConfig(settings, _environment.IsDevelopment());
        }
        catch (Exception ex)
        {
            // A failure in folder creation, file copy or config update ends here as a 500; only
            // the exception message is logged.
            _logger.Error(FunctionalPart.Host, "Failed to update SSL settings: " + ex.Message);
            return ServiceResult<SettingsChangedResponse>.Create().FailResult("Failed to update SSL settings",
                HttpStatusCode.InternalServerError);
        }

        return ServiceResult<SettingsChangedResponse>.Create().SuccessResult(new SettingsChangedResponse(requiresRestart), HttpStatusCode.OK);
    }

    /// <summary>
    /// Reads the flag with no admin check, unlike the matching update method.
    /// </summary>
    public ServiceResult<NamedUserLicenseUsageSettingsResponse> GetNamedUserLicenseUsageSettings()
    {
        var response = new NamedUserLicenseUsageSettingsResponse(_config.ShowNamedLicenseUsageInformation);
        return ServiceResult<NamedUserLicenseUsageSettingsResponse>.Create().SuccessResult(response, HttpStatusCode.OK);
    }

    public async Task<ServiceResult<SettingsChangedResponse>> UpdateNamedUserLicenseUsageSettings(string username, NamedUserLicenseUsageSettingsRequest settings)
    {
        if (_config.UseSecurity)
        {
            var adminRightsCheck = await CheckAdminRights<SettingsChangedResponse>(username);
            if (adminRightsCheck.Errors.Count > 0) return adminRightsCheck;
        }

        // Compared before the update; a restart is needed only when the show-usage flag actually
        // changes.
        var requiresRestart = _config.ShowNamedLicenseUsageInformation != settings.ShowUsageInformation;

        try
        {
            await _config.UpdateUserLicenseUsageConfig(settings, _environment.IsDevelopment());
        }
        catch (Exception ex)
        {
            _logger.Error(FunctionalPart.Host, "Failed to update named user license usage settings: " + ex.Message);
            return ServiceResult<SettingsChangedResponse>.Create().FailResult(
                "Failed to update named user license usage settings", HttpStatusCode.InternalServerError);
        }

        return ServiceResult<SettingsChangedResponse>.Create()
            .SuccessResult(new SettingsChangedResponse(requiresRestart), HttpStatusCode.OK);
    }

    public async Task<ServiceResult<SettingsChangedResponse>> UpdateSecurityConfig(
        string username, SecurityConfigRequest request)
    {
        // Unlike the other update methods, the admin check here runs even when UseSecurity is off.
        var checkAdminRights = await CheckAdminRights<SettingsChangedResponse>(username);
        if (checkAdminRights.Errors.Count > 0)
        {
            return checkAdminRights;
        }

        // Only a change of the PKCE flow setting asks for a restart; other fields in the request
        // are saved without one.
        var restartRequired = _config.UsePkceFlow != request.UsePkceFlow;
        try
        {
            _logger.Info(FunctionalPart.Host,
                $"Starting to update security settings values in settings.json");
            await _config.UpdateSecurityConfig(request, _environment.IsDevelopment());
        }
        catch (Exception ex)
        {
            _logger.Error(FunctionalPart.Host, $"Failed to update security settings: " + ex.Message);
            return ServiceResult<SettingsChangedResponse>.Create().FailResult("Failed to update security settings",
                HttpStatusCode.InternalServerError);
        }

        return ServiceResult<SettingsChangedResponse>.Create().SuccessResult(
            new SettingsChangedResponse(restartRequired),
            HttpStatusCode.OK);
    }

    public async Task<ServiceResult<SettingsPagePermissions>> GetSettingsPagePermissions(string username)
    {
        // Skip admin permission for cloud mode, 
        // because grant permission may not be working (config service block ),
        // all preferences will be revoked always.
        if (_config.IsCloudMode)
        {
            // In cloud mode every user gets the read-only view and no admin check is made.
            var cloudPermissionResult = new SettingsPagePermissions(false);

            return ServiceResult<SettingsPagePermissions>.Create().SuccessResult(cloudPermissionResult, HttpStatusCode.OK);
        }

        if (_config.UseSecurity)
        {
            var checkAdminRights = await CheckAdminRights<SettingsPagePermissions>(username);
            // A 403 means the user is simply not an admin and becomes a successful read-only
            // answer; any other error status is still returned as a failure.
            if (checkAdminRights.HttpStatus == HttpStatusCode.Forbidden)
            {
                // User does not have admin role but should be able to view the page
                var permissionResult = new SettingsPagePermissions(false);

                return ServiceResult<SettingsPagePermissions>.Create().SuccessResult(permissionResult, HttpStatusCode.OK);
            }
            if (checkAdminRights.Errors.Count > 0) return checkAdminRights;
        }
        
        // Reached when security is off or the check passed, so the page is fully editable.
        var adminAccessResult = new SettingsPagePermissions(true);
        return ServiceResult<SettingsPagePermissions>.Create().SuccessResult(adminAccessResult, HttpStatusCode.OK);
    }

    public async Task<ServiceResult<string>> GetQrCode(string userName, string path)
    {
        try
        {
            var userId = await _userService.GetUserId(userName);
            // Fails with 500 when the user name resolves to no id, before any QR work is done.
            if (!userId.HasValue)
            {
                _logger.Error(FunctionalPart.Host, "There is no user for the provided username");
                return ServiceResult<string>.Create().FailResult("There is no user for the provided username", HttpStatusCode.InternalServerError);
            }

            // Needs a current HTTP request; without one the dereference throws and the catch turns
            // it into a 500.
            var host = _httpContextAccessor.HttpContext!.Request.Host.Value;
            var schema = _httpContextAccessor.HttpContext.Request.IsHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;

            var url = $"{schema}://{host}/{path}";
            var qrGenerator = new QRCodeGenerator();
            // ECC level Q lets the code still be read with roughly a quarter of it damaged.
            var qrCodeData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);

            var qrCode = new Base64QRCode(qrCodeData);
            // 20 pixels per module, black on the given off-white, with no quiet-zone border; the
            // result is the image as a base64 string.
            var graphicBase64 = qrCode.GetGraphic(20, "#000000", "#FBF9F6", false);
            return ServiceResult<string>.Create().SuccessResult(graphicBase64, HttpStatusCode.OK);
        }
        catch (Exception e)
        {
            _logger.Error(FunctionalPart.Host, "Failed to generate qr code: " + e.Message);
            return ServiceResult<string>.Create().FailResult("Failed to generate QR code.", HttpStatusCode.InternalServerError);
        }
    }

    public async Task<ServiceResult<EusConfig>> GetConfig()
    {
        // The identity URL comes from the server config, so failing to load it fails the whole
        // call with 500.
        var serverConfigResult = await _serverCommunicator.GetServerConfig(_config);
        if (!serverConfigResult.Success)
        {
            _logger.Error(FunctionalPart.Host, "Failed to load server config");
            return ServiceResult<EusConfig>.Create()
                .FailResult("Failed to load BravaTia Server config", HttpStatusCode.InternalServerError);
        }

        // ClientId minus "bravatia.eus" leaves only its suffix. For example, "bravatia.eus.test"
        // gives ".test", and the dashboard id becomes "bravatia.personaldashboard.test". In cloud
        // mode the suffix is ignored.
        var appSubType = _config.ClientId.Replace("bravatia.eus", "");
        var eusConfigResponse = new EusConfig
        {
            IsCloud = _config.IsCloudMode,
            UseSecurity = _config.UseSecurity,
            UsePkceFlow = _config.UsePkceFlow,
            IdentityUrl = serverConfigResult.Data.SecurityUrl,
            ClientId = _config.IsCloudMode ? "bravatia.personaldashboard" : "bravatia.personaldashboard" + appSubType
        };

        return ServiceResult<EusConfig>.Create().SuccessResult(eusConfigResponse, HttpStatusCode.OK);
    }

    /// <summary>
    /// Saves the ArcGIS level location; success returns 204, so the string payload is left as
    /// default.
    /// </summary>
    public async Task<ServiceResult<string>> SetArGisLevelLocation(string userName, AdminArcGisLevelSettingsRequest request)
    {
        if (_config.UseSecurity)
        {
            var checkAdminRights = await CheckAdminRights<string>(userName);
            if (checkAdminRights.Errors.Count > 0) return checkAdminRights;
        }

        try
        {
            _logger.Info(FunctionalPart.Host,
                $"Starting to update ArGis Level Location settings values in settings.json");
            await _config.UpdateArGisLevelLocationConfig(request, _environment.IsDevelopment());
            
            return ServiceResult<string>.Create().SuccessResult(default!, HttpStatusCode.NoContent);
        }
        catch (Exception ex)
        {
            _logger.Error(FunctionalPart.Host, $"Failed to update security settings: " + ex.Message);
            return ServiceResult<string>.Create().FailResult("Failed to update security settings",
                HttpStatusCode.InternalServerError);
        }
    }

    /// <summary>
    /// Returns a result whose errors tell the caller to stop. An explicit false admin status gives
    /// 403 and is checked first, so it wins even if the server call also reported errors; otherwise
    /// server errors are passed on with the server's status; otherwise a new result with nothing
    /// added means allowed, which also covers a missing status.
    /// </summary>
    private async Task<ServiceResult<T>> CheckAdminRights<T>(string username)
    {
        var serverAdminResult = await _serverCommunicator.HasAdminRole(username);
        if (serverAdminResult.Data is { Status: false })
        {
            _logger.Error(FunctionalPart.Host, $"The user that requested settings access ({username}) is not an Administrator, returning an error response");
            return ServiceResult<T>.Create().FailResult($"{username} is not an administrator and cannot perform this request.", 
                HttpStatusCode.Forbidden);
        }

        if (serverAdminResult.Errors.Count > 0)
        {
            return ServiceResult<T>.Create().FailResult(serverAdminResult.Errors, serverAdminResult.HttpStatus);
        }

        return ServiceResult<T>.Create();
    }
}
