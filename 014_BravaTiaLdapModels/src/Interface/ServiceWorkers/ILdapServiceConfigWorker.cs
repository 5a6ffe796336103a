/*
 * Declares the configuration operations: saving general, auth, database and notification settings,
 * testing connections, reading the current config and security properties, listing database names
 * and uploading a certificate through ASP.NET Core's IFormFile. Most calls are asynchronous.
 * CheckDbConnection, GetCurrentConfig and GetSecurityProperties are synchronous.
 */
using Microsoft.AspNetCore.Http;
using BravaTia.Ldap.Models.DTOs.Configs;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface ILdapServiceConfigWorker
    {
        Task<GenericResponse> SaveGeneralConfigAsync(LdapServiceGeneralConfigDto config);
        Task<ErrorResponse> SaveAuthSectionAsync(ConfigureAuthRequest configureAuthRequest);
        Task<JalderenTestConnectionResponse> TestJalderenConnectionAsync(JalderenConnectionServiceConfigDto config);
        ErrorResponse CheckDbConnection(LdapServiceDbConfigDto configDto);
        Task<ErrorResponse> SaveDbConfigAsync(LdapServiceDbConfigDto config);
        /// <summary>
        /// hideDbPassword defaults to true, so leaving out the argument asks for the hidden form.
        /// </summary>
        LdapServiceConfigResponse GetCurrentConfig(bool hideDbPassword = true);
        SecurityUrlResponse GetSecurityProperties();
        /// <summary>
        /// Stores whether an JALDEREN migration is required.
        /// </summary>
        Task SaveRequiredJalderenMigration(bool status);
        Task<DbNamesResponseDto> GetDbNamesFromServer(DbListRequest configDto);
        /// <summary>
        /// Takes the uploaded file as an IFormFile, which ties this contract to ASP.NET Core.
        /// </summary>
        Task<CertificatePathResponseDto> UploadConfigCertificate(IFormFile certificate);
        Task<DssChangedResponse> HasDssChangedCheck(JalderenConnectionServiceConfigDto dto);
        Task <ErrorResponse> SaveNotificationConfigAsync(NotificationsConfigDto configDto);
        Task<NotificationConfigResponse> GetNotificationConfigAsync();
        Task<ErrorResponse> TestConnectivityUgsAsync(JalderenConnectionServiceConfigDto config);
    }
}
