/*
 * Wraps the agent's credential endpoints under BaseUrl plus /api/v1/Credentials for the UI, and
 * sends every request through the injected IApiService. The plain reads and writes return whatever
 * that service yields and let its exceptions reach the caller. The read by plugin name and the
 * read by credential id turn any exception into null. Pause and Release first look up the
 * credentials for a plugin name, take the first entry's CredentialId, and then post to that
 * credential's pause or release route, reporting problems as returned text instead of throwing.
 */
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;

using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Services
{
    public class CredentialService : ICredentialService
    {
        private readonly IApiService _apiService;
        private readonly ApiSettings _apiSettings;

        public CredentialService(IApiService apiService, IOptions<ApiSettings> apiSettings)
        {
            _apiService = apiService;
            // The options value is read once here, and every URL built below starts from its
            // BaseUrl.
            _apiSettings = apiSettings.Value;
        }

        public async Task<PluginsRecordsResponse> GetAllRecords()
        {
            string url = _apiSettings.BaseUrl + "/api/v1/Credentials/records";
            // There is no try/catch here, so a failed request or a bad payload throws to the
            // caller, unlike the null-returning reads further down.
            return await _apiService.GetAsync<PluginsRecordsResponse>(url, null);
        }

        public async Task<string> AddUpdateProtectCredentialsData(ProtectCredentialsDto protectCredentialsDto)
        {
            string url = _apiSettings.BaseUrl + "/api/v1/Credentials/protect";
            return await _apiService.PostAsync(url, protectCredentialsDto);
        }

        public async Task<string> UpdateCredentialsData(int credentialId,CredentialsDto credentialsDto)
        {
            // The credentialId goes into the path, e.g. 42 gives {BaseUrl}/api/v1/Credentials/42,
            // the same route GetByIdCredentialData reads from.
            string url = $"{_apiSettings.BaseUrl}/api/v1/Credentials/{credentialId}";
            return await _apiService.PutAsync<PluginsRecordsResponse>(url, credentialsDto);
        }

        public async Task<ProtectCredentialsDtoForRequest> GetByIdProtectCredentialData(int credentialId)
        {
            string url = $"{_apiSettings.BaseUrl}/api/v1/Credentials/protectbyid/{credentialId}";
            return await _apiService.GetAsync<ProtectCredentialsDtoForRequest>(url, null);
        }
        public async Task<ProtectCredentialsDtoForRequest> GetProtectCredentialDataPlugin(string plugin)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/Credentials/protect/" + plugin;

                return await _apiService.GetAsync<ProtectCredentialsDtoForRequest>(url, null);
            }
            catch (System.Exception)
            {
                // Every failure, including transport and deserialization errors, becomes null, so
                // callers must treat null as "nothing usable".
                return null;
            }
        }
        public async Task<ExternalCredentialsDto> GetByIdCredentialData(int credentialId)
        {
            try
            {
                
                string url = $"{_apiSettings.BaseUrl}/api/v1/Credentials/{credentialId}";
                return await _apiService.GetAsync<ExternalCredentialsDto>(url, null);
            }
            catch (System.Exception)
            {
                // As above, any exception is turned into a null result instead of reaching the
                // caller.
                return null;
            }
        }
        public async Task<string> Pause(string plugin)
        {
            try
            {
                string getUrl = _apiSettings.BaseUrl + "/api/v1/credentials/plugins/" + plugin;
                // The body is fetched as a raw string so it can be deserialized into
                // CredentialsResponse with System.Text.Json on the next step.
                var getData = await _apiService.GetAsync(getUrl);

                // A null or non-JSON body makes Deserialize throw, and the catch turns that into a
                // "Pause failed ... error" message.
                CredentialsResponse getCrendialResponse = System.Text.Json.JsonSerializer.Deserialize<CredentialsResponse>(getData);

                // The null-conditional chain sends a null response, a null list and an empty list
                // to the else branch; only a list with at least one entry continues.
                if (getCrendialResponse?.CredentialsList?.Count > 0)
                {
                    // Only the first credential listed for the plugin is paused; any further
                    // entries are ignored.
                    int credentialId = getCrendialResponse.CredentialsList[0].CredentialId;

                    string pauseUrl = $"{_apiSettings.BaseUrl}/api/v1/credentials/{credentialId}/pause";
                    // The pause request carries no body, and the returned string is whatever
                    // IApiService gives back for the post.
                    return await _apiService.PostAsync(pauseUrl, null);
                }
                else
                {
                    return "Pause failed for " + plugin+ " as Data is not present for Service";
                }
            }
            catch (System.Exception ex)
            {

                return "Pause failed for " + plugin + " error "+ex.Message;
            }
        }
        public async Task<string> Release(string plugin)
        {
            try
            {
                string getUrl = _apiSettings.BaseUrl + "/api/v1/credentials/plugins/" + plugin;
                var getData = await _apiService.GetAsync(getUrl);

                CredentialsResponse getCrendialResponse = System.Text.Json.JsonSerializer.Deserialize<CredentialsResponse>(getData);

                // This uses the same lookup as Pause, and only the last route segment differs, so
                // changes to the lookup should be kept in step here, in Pause and in
                // DeleteService.Delete.
                if (getCrendialResponse?.CredentialsList?.Count > 0)
                {
                    int credentialId = getCrendialResponse.CredentialsList[0].CredentialId;

                    string pauseUrl = $"{_apiSettings.BaseUrl}/api/v1/credentials/{credentialId}/release";
                    return await _apiService.PostAsync(pauseUrl, null);
                }
                else
                {
                    return "Release failed for " + plugin + " as Data is not present for Service";
                }
            }
            catch (System.Exception ex)
            {

                return "Release failed for " + plugin + "  error "+ex.Message;
            }
        }
    }
}
