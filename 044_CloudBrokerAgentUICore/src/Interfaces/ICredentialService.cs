/*
 * Contract for credential records: listing all of them and reading or updating one by integer id.
 * Protect-credential data is read by plugin name or by id and saved from a DTO, and Release and
 * Pause take a plugin name.
 */
using CloudBrokerAgentUI.Core.Models;

namespace CloudBrokerAgentUI.Core.Interfaces;

public interface ICredentialService
{
    Task<PluginsRecordsResponse> GetAllRecords();
    Task<string> UpdateCredentialsData(int credentialId, CredentialsDto command);
    Task<ExternalCredentialsDto> GetByIdCredentialData(int credentialId);
    Task<string> Release(string plugin);
    Task<string> Pause(string plugin);
    Task<ProtectCredentialsDtoForRequest> GetProtectCredentialDataPlugin(string plugin);
    Task<ProtectCredentialsDtoForRequest> GetByIdProtectCredentialData(int credentialId);
    Task<string> AddUpdateProtectCredentialsData(ProtectCredentialsDto protectCredentialsDto);
}
