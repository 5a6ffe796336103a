/*
 * Builds a typed credential view for a plugin so that it can be inspected. TroubleshootAsync
 * fetches the plugin's credential by name, deserializes it with Newtonsoft.Json and copies its
 * fields into a Credential entity. GetCredentialObject then maps that entity through AutoMapper to
 * ExtendedCredentialsDto and turns its dynamic credential payload into the concrete ICredential
 * type named by the plugin type's PluginOptionAttribute. It attaches the settings and customer and
 * maps the result to CredentialsConvertedDto.
 */
using System.Dynamic;
using System.Threading.Tasks;
using AutoMapper;
using CloudBrokerAgentUI.Core.Configuration;
using CloudBrokerAgentUI.Core.Interfaces;
using CloudBrokerAgentUI.Core.Models;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RestSharp;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using ScanStatus = BravaTia.CloudBrokerAgent.Domain.ValueObjects.ScanStatus;

namespace CloudBrokerAgentUI.Core.Services
{
    public class TroubleshootService : ITroubleshootService
    {

        private readonly IApiService _apiService;
        private readonly ApiSettings _apiSettings;
        private readonly IMapper _mapper;

        public TroubleshootService(IApiService apiService, IOptions<ApiSettings> apiSettings, IMapper mapper)
        {
            _apiService = apiService;
            _apiSettings = apiSettings.Value;
            _mapper = mapper;
        }

    public async Task<CredentialsConvertedDto> TroubleshootAsync(string plugin)
        {
            try
            {
                string url = _apiSettings.BaseUrl + "/api/v1/credentials/pluginbyname/" + plugin;
                var result = await _apiService.GetAsync(url);
                // A null model, for example from the body "null", or a null Customer makes the
                // property reads below throw, which ends in the catch.
                var model = JsonConvert.DeserializeObject<CredentialsConvertedDto>(result);


                // The timestamps are set to the current local time, and the scan status is fixed
                // to Succeeded with IsRelease true; none of these come from the fetched model.
                var credentialDetailes = new Credential
                {
                    CreatedOn = DateTime.Now,
                    UpdatedOn = DateTime.Now,
                    SampleRateOptions = model.SampleRateOptions,
                    PluginType = (int)model.PluginType,
                    IsEnabled = model.IsEnabled,
                    LACEnabled = model.LACEnabled,
                    Description = string.Empty,
                    Credentials = "ENCRYPTED_CREDENTIALS_PLACEHOLDER",
                    Customer = model.Customer.Name,
                    Id = model.CredentialId,
                    IsRelease = true,
                    LastSuccessfulRequestTime = DateTime.Now,
                    ScanStatus = new ScanStatus
                    {
                        Message = string.Empty,
                        Status = SyncStatus.Succeeded
                    }
                };


                var pluginsSettings = model.PluginsSettings;

                return GetCredentialObject(credentialDetailes, pluginsSettings);
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as a plain Exception that carries the original
                // message.
                throw new Exception(ex.Message);
            }
        }
        private CredentialsConvertedDto GetCredentialObject(Credential credential, PluginsSettings pluginsSettings)
        {
            
            var extendedCredential = _mapper.Map<ExtendedCredentialsDto>(credential);
            // The PluginOptionAttribute on the PluginType enum value decides which concrete
            // credential class is built, so every plugin type used here is expected to carry it.
            var credentialType = extendedCredential.PluginType.GetCustomAttribute<PluginOptionAttribute>().CredentialType;
            ((dynamic)extendedCredential.Credentials).PluginType = extendedCredential.PluginType;
            // Credentials must be an ExpandoObject after mapping or the cast throws; PluginType
            // was written onto it on the previous line so that the converted object includes it.
            ICredential credentialsObj = ((ExpandoObject)extendedCredential.Credentials).ConvertToObjectType<ICredential>(credentialType);
            credentialsObj.PluginsSettings = pluginsSettings;
            credentialsObj.Customer = new CustomerInfo(credential.Customer);
            var credentialsDto = _mapper.Map<CredentialsConvertedDto>(credentialsObj);
            // These fields are set after mapping and override whatever the ICredential mapping
            // produced for them; the id, plugin type and flags come from the extended DTO, and
            // SampleRateOptions comes from the Credential itself.
            credentialsDto.CredentialId = extendedCredential.CredentialId;
            credentialsDto.PluginType = extendedCredential.PluginType;
            credentialsDto.IsEnabled = extendedCredential.IsEnabled;
            credentialsDto.LACEnabled = extendedCredential.LACEnabled;
            // Whether a protected credential store exists is derived from the plugin type alone.
            credentialsDto.IsProtectedCredentialStore = PluginOptionAttribute.IsProtectedCredentialAvailable(extendedCredential.PluginType);
            credentialsDto.SampleRateOptions = credential.SampleRateOptions;
            return credentialsDto;
        }

    }
}
