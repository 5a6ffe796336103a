/*
 * Turns a stored Credential entity into a CredentialsConvertedDto. It maps the entity to an
 * extended DTO, converts that DTO's dynamic credential payload into the concrete ICredential type
 * linked to its plugin type, and attaches plugin settings and customer data. It then maps that
 * object to the output DTO and copies the entity-level fields back onto it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using AutoMapper;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.Common.Extensions;

/// <summary>
/// Provider for Credential extensions
/// </summary>
internal static class CredentialExtension
{
    /// <summary>
    ///  Gets the outputed CredentialsConvertedDto
    /// </summary>
    /// <param name="credential"></param>
    /// <param name="pluginsSettings"></param>
    /// <param name="mapper"></param>
    [ExcludeFromCodeCoverage]
    public static CredentialsConvertedDto GetCredentialObject(this Credential credential, IMapper mapper,
        PluginsSettings pluginsSettings = null)
    {
        var extendedCredentialsDto = mapper.Map<ExtendedCredentialsDto>(credential);

        // The PluginOptionAttribute on the plugin type's enum value names the concrete credential
        // type that the dynamic payload is converted into.
        var pluginType = extendedCredentialsDto.PluginType.GetCustomAttribute<PluginOptionAttribute>().CredentialType;

        // This must happen before the conversion below, which builds the credential object from
        // this payload.
        extendedCredentialsDto.Credentials.PluginType = extendedCredentialsDto.PluginType;

        var objCredential = ((ExpandoObject)extendedCredentialsDto.Credentials).ConvertToObjectType<ICredential>(pluginType);

        // Settings are assigned only when supplied; callers that omit them keep what the
        // conversion produced.
        if (pluginsSettings != null) objCredential.PluginsSettings = pluginsSettings;

        objCredential.Customer = new CustomerInfo(credential.Customer);
        // This mapping starts from the converted credential, so the id, plugin type, enabled flag
        // and sample rate options are set afterwards from the extended DTO and the entity.
        var credentialDto = mapper.Map<CredentialsConvertedDto>(objCredential);

        credentialDto.CredentialId = extendedCredentialsDto.CredentialId;
        credentialDto.PluginType = extendedCredentialsDto.PluginType;
        credentialDto.IsEnabled = extendedCredentialsDto.IsEnabled;
        credentialDto.SampleRateOptions = credential.SampleRateOptions;

        return credentialDto;
    }
}
