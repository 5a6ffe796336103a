/*
 * Declares asynchronous platform-credential storage wrapped in response types: a count, reads by
 * id or platform type, save, update, delete one, and delete all of a platform type.
 */
using BravaTia.Ldap.Models.DTOs.PlatformsCredentialsService;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Response.DirectoryWorker;
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.Interface.Dal;

public interface IDalPlatformsCredentials
{
    Task<PlatformsRecordsResponse> GetNumberOfPlatformCredentialsAsync();
    Task<PlatformsCredentialsResponse> GetPlatformCredentialByIdAsync(int id);
    /// <summary>
    /// Both filters are optional: customerName defaults to null and caseSensitive defaults to
    /// false, so a plain call filters only by platform type.
    /// </summary>
    Task<PlatformsCredentialsResponse> GetPlatformCredentialsAsync(PlatformType type, string customerName = null, bool caseSensitive = false);
    Task<BaseResponse> SaveDomainsCredentialsAsync(PlatformsCredentialsDto domainsCredentials);
    Task<BaseResponse> UpdateDomainsCredentialsAsync(PlatformCredentialsExtendedDto domCredentials);
    Task<BaseResponse> DeleteDomainCredentialById(int credentialId);
    Task<BaseResponse> DeleteAllDomainCredentials(PlatformType type);
}
