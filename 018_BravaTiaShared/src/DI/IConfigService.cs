/*
 * Service layer behind the settings page: it reads and updates SSL, named-user license usage,
 * security and ArcGIS level location settings, reports page permissions and the config, and
 * produces a QR code for a path. Results come wrapped in ServiceResult, and each update returns
 * SettingsChangedResponse, whose RequiresRestart tells the caller whether a restart is needed.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Models.Config;
using BravaTia.Shared.Models.Config.Requests;
using BravaTia.Shared.Models.Config.Responses;

namespace BravaTia.Shared.DI;

public interface IConfigService
{
    Task<ServiceResult<SslSettingsResponse>> GetSslSettings(string username);
    Task<ServiceResult<SettingsChangedResponse>> UpdateSslSettings(string username, NewSslSettingsRequest settings);
    /// <summary>
    /// One of two synchronous members, the other being GetPersistedArcGisLevelLocation.
    /// </summary>
    ServiceResult<NamedUserLicenseUsageSettingsResponse> GetNamedUserLicenseUsageSettings();
    Task<ServiceResult<SettingsChangedResponse>> UpdateNamedUserLicenseUsageSettings(string username, NamedUserLicenseUsageSettingsRequest settings);
    Task<ServiceResult<SettingsPagePermissions>> GetSettingsPagePermissions(string username);
    Task<ServiceResult<EusConfig>> GetConfig();
    Task<ServiceResult<SettingsChangedResponse>> UpdateSecurityConfig(string username, SecurityConfigRequest request);
    Task<ServiceResult<string>> SetArGisLevelLocation(string userName, AdminArcGisLevelSettingsRequest request);
    ServiceResult<AdminArcGisLevelSettingsResponse> GetPersistedArcGisLevelLocation();
    Task<ServiceResult<string>> GetQrCode(string userName, string path);
}
