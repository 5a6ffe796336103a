/*
 * Settings read by the rest of the program: logging, server connection, security and client
 * credentials, SSL certificate, port, ArcGIS level policy, named license usage display and Redis.
 * Four async Update methods each take a request object plus an isDevelopment flag.
 */
using System.Threading.Tasks;
using BravaTia.Shared.Models.Config.Requests;
using BravaTia.Shared.Models.Redis;

namespace BravaTia.Shared.DI;

public interface IConfig
{
    string LogFileName { get; }
    string LogMinimumLevel { get; }
    bool ServerUseLocalProxySettings { get; }
    int ServerRequestTimeout { get; }
    string ServerBaseAddress { get; }
    string AuthToken { get; }
    bool IsCloudMode { get; }
    /// <summary>
    /// From here on most properties have setters, so these values can be changed after start.
    /// </summary>
    bool UseSecurity { get; set; }
    bool UsePkceFlow { get; set; }
    string CloudLocation { get; set; }
    string ClientId { get; set; }
    string ClientSecret { get; set; }
    string CustomerId { get; set; }
    string Scope { get; }
    bool EnableAuthFlow { get; }
    bool UseSsl { get; set; }
    string CertificatePassword { get; set; }
    string CertificatePath { get; }
    string CertificateFolderPath { get; }
    bool HasValidSslConfig { get; }
    int Port { get; }
    bool ProhibitUsersFromChangingArcGisLevel { get; }
    string DefaultArcGisLevelLocation { get; }
    bool ShowNamedLicenseUsageInformation { get; set; }
    /// <summary>
    /// Redis settings come as one RedisConfig object rather than as flat properties.
    /// </summary>
    RedisConfig Redis { get; }

    Task UpdateSslConfig(NewSslSettingsRequest settings, bool isDevelopment);
    Task UpdateUserLicenseUsageConfig(NamedUserLicenseUsageSettingsRequest settings, bool isDevelopment);
    Task UpdateSecurityConfig(SecurityConfigRequest securityConfig, bool isDevelopment);
    Task UpdateArGisLevelLocationConfig(AdminArcGisLevelSettingsRequest securityConfig, bool isDevelopment);
}
