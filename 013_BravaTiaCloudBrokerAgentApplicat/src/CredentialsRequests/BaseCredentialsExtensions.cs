/*
 * Turns a stored Credential entity into the CredentialsConvertedDto that the query handlers
 * return. GetCredentialObject maps the entity to an ExtendedCredentialsDto and reads the concrete
 * credential type from its plugin type's PluginOptionAttribute. It converts the dynamic credential
 * payload into that type and attaches plugin settings and customer info. It then maps the result
 * to the output DTO and copies flags and plugin-specific options onto it. Derived handlers reach
 * the mapper and settings through the protected properties.
 */
using AutoMapper;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using System;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests;

public abstract class BaseCredentialsExtensions
{
    protected BaseCredentialsExtensions(IServiceProvider serviceProvider, IMapper mapper, IOptions<PluginsSettings> pluginsSettings)
    {
        ServiceProvider = serviceProvider;
        Mapper = mapper;
        // Settings are read once from IOptions.Value here, so every conversion by this instance
        // uses that snapshot.
        PluginsSettings = pluginsSettings.Value;
    }
    protected IServiceProvider ServiceProvider { get; }

    protected IMapper Mapper { get; }

    protected PluginsSettings PluginsSettings { get; }

    protected CredentialsConvertedDto GetCredentialObject(Credential credential)
    {
        var extendedCredential = Mapper.Map<ExtendedCredentialsDto>(credential);

        // The attribute names the ICredential class the payload becomes.
        Type credentialType = EnumExtension.GetCustomAttribute<PluginOptionAttribute>(extendedCredential.PluginType).CredentialType;
        // PluginType is written into the dynamic payload before conversion so the converted object
        // carries it too.
        extendedCredential.Credentials.PluginType = extendedCredential.PluginType;

        // Credentials must be an ExpandoObject at runtime, or this cast throws
        // InvalidCastException.
        ICredential convertedCredential = ((System.Dynamic.ExpandoObject)extendedCredential.Credentials).ConvertToObjectType<ICredential>(credentialType);
        
        convertedCredential.PluginsSettings = PluginsSettings;
        convertedCredential.Customer = new CustomerInfo(credential.Customer);
        // The assignments that follow overwrite whatever the mapper produced for those fields.
        var convertedCredentialsModel = Mapper.Map<CredentialsConvertedDto>(convertedCredential);
        convertedCredentialsModel.CredentialId = extendedCredential.CredentialId;
        convertedCredentialsModel.PluginType = extendedCredential.PluginType;
        convertedCredentialsModel.IsEnabled = extendedCredential.IsEnabled;
        convertedCredentialsModel.LACEnabled = extendedCredential.LACEnabled;
        convertedCredentialsModel.LocalStorageEnabled = extendedCredential.LocalStorageEnabled;
        convertedCredentialsModel.SSO = extendedCredential.SSO;
        // Stored sample rate options take precedence; the plugin's default job details supply them
        // only when the stored value is null.
        convertedCredentialsModel.SampleRateOptions = credential.SampleRateOptions ?? PluginOptionAttribute.GetJobDetails(extendedCredential.PluginType).SampleRateOptions;
        convertedCredentialsModel.IsProtectedCredentialStore = PluginOptionAttribute.IsProtectedCredentialAvailable(extendedCredential.PluginType);
        // Options are filled only when the plugin supports SSO and is JobSchedulerPlugin. Every
        // other case gets an empty array rather than null.
        convertedCredentialsModel.SSODorpDownDto = !PluginOptionAttribute.IsSSOAvailable(extendedCredential.PluginType) ? new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() } :
                             extendedCredential.PluginType == PluginType.JobSchedulerPlugin ?
                             new SSODorpDownDto { Options = AutodeskAuthFactory.GetAvailableAuthMethods() } :
                             new SSODorpDownDto { Options = Array.Empty<Tuple<string, string>>() };
        convertedCredentialsModel.IsAccountUrl = PluginOptionAttribute.IsAccountUrlAvailable(extendedCredential.PluginType);


        return convertedCredentialsModel;
    }
}
