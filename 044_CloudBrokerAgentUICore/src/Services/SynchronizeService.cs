/*
 * Starts a credential synchronization on the agent and reads its progress. SynchronizeAsync turns
 * the HTTP outcome into a SyncResult and prefers the agent's own error message when the body
 * carries one. GetScanStatus is the call that CredentialStatusPollingService repeats on each tick.
 */
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Services
{
    public class SynchronizeService : ISynchronizeService
    {
        private IApiService _apiService;
        private readonly ApiSettings _apiSettings;

        public SynchronizeService(IApiService apiService, IOptions<ApiSettings> apiSettings, IAddCredentialService addCredentialService)
        {
            _apiService = apiService;
            _apiSettings = apiSettings.Value;
        }

        public async Task<SyncResult> SynchronizeAsync(int credentialId)
        {
            try
            {
                string url = $"{_apiSettings.BaseUrl}/api/v1/credentials/{credentialId}/sync";
                var response = await _apiService.PostAsyncWithResponse(url, null);
                


                // Only 200 counts as success; any other code, including 201 or 204, goes down the
                // error path.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return SyncResult.CreateSuccess(credentialId.ToString());
                }


                string responseContent = response.Content;
                // With no body there is nothing to parse, so the message is built from the status
                // code and the response's ErrorMessage.
                if (string.IsNullOrEmpty(responseContent))
                {
                    return SyncResult.CreateError($"Synchronization failed with status code: {response.StatusCode}. {response.ErrorMessage}");
                }


                try
                {
                    
                    var errorResponse = JsonSerializer.Deserialize<ErrorResponse>(responseContent);
                    // The body's message is used only when the body parses as ErrorResponse with
                    // HasError true; if that message is null, a fixed text takes its place.
                    if (errorResponse?.HasError == true)
                    {
                        return SyncResult.CreateError(errorResponse.ErrorMessage ?? "Unknown error occurred during synchronization.");
                    }
                }
                catch (JsonException)
                {
                    
                }

                // Reached when the body is not JSON, because the JsonException above is swallowed,
                // or when it parses without HasError set.
                return SyncResult.CreateError($"Synchronization failed with status code: {response.StatusCode}. {response.ErrorMessage}");
            }
            catch (Exception ex)
            {
                return SyncResult.CreateError($"Failed to synchronize: {ex.Message}");
            }
        }

        public async Task<ScanStatusDto> GetScanStatus(int credentialId)
        {
            string url = $"{_apiSettings.BaseUrl}/api/v1/credentials/{credentialId}/sync/status";
            // There is no try/catch, so failures propagate, and the polling service catches and
            // logs them on each tick.
            return await _apiService.GetAsync<ScanStatusDto>(url, null);
        }
    }
}
