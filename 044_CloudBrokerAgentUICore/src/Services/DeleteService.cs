/*
 * Deletes the credential registered for a plugin name with two requests. It fetches the plugin's
 * credentials list, takes the first entry's CredentialId, and sends a DELETE to
 * /api/v1/credentials/{id}. Failures come back as text instead of exceptions.
 */
using System;
using System.Threading.Tasks;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace CloudBrokerAgentUI.Core.Services
{
    public class DeleteService : IDeleteService
    {
        private readonly IApiService _apiService;
        private readonly ApiSettings _apiSettings;

        public DeleteService(IApiService apiService, IOptions<ApiSettings> apiSettings)
        {
            _apiService = apiService;
            _apiSettings = apiSettings.Value;
        }

        public async Task<string> Delete(string plugin)
        {
            try
            {
                string getUrl = _apiSettings.BaseUrl + "/api/v1/credentials/plugins/" + plugin;
                var getData = await _apiService.GetAsync(getUrl);

                CredentialsResponse getCrendialResponse = System.Text.Json.JsonSerializer.Deserialize<CredentialsResponse>(getData);

                // A null response, a null list or an empty list ends here with the "not present"
                // text, and nothing is deleted.
                if (getCrendialResponse?.CredentialsList?.Count > 0 )
                {
                    int credentialId = getCrendialResponse.CredentialsList[0].CredentialId;

                    string deleteUrl = $"{_apiSettings.BaseUrl}/api/v1/credentials/{credentialId}";
                    return await _apiService.DeleteAsync(deleteUrl, null);
                }
                else
                {
                    return "Delete failed for "+plugin+ " as Data is not present";
                }
            }
            catch (System.Exception )
            {

                // Any exception, including a lookup body that is not JSON, is reported without its
                // message, unlike Pause and Release in CredentialService.
                return "Delete failed for "+plugin ;
            }
        }


    }
}
