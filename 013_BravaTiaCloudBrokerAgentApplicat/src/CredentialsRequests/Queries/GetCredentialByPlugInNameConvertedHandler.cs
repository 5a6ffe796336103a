/*
 * Resolves a plugin given by name to one converted credential. The string becomes a PluginType,
 * and the first credential stored for that plugin is taken. That credential is then loaded again
 * by its id and passed to the inherited GetCredentialObject. An unknown name, an empty list, a
 * missing record or any exception each give null.
 */
using AutoMapper;

using MediatR;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
public record GetCredentialByPlugInNameConvertedQuery(string PlugInName) : IRequest<CredentialsConvertedDto>;
public class GetCredentialByPlugInNameConvertedHandler : BaseCredentialsExtensions, IRequestHandler<GetCredentialByPlugInNameConvertedQuery, CredentialsConvertedDto>
{
    private readonly IPersistorService _persistorService;
    private readonly ILogger<GetCredentialByIdConvertedHandler> _logger;

    public GetCredentialByPlugInNameConvertedHandler(IServiceProvider serviceProvider, IMapper mapper, IOptions<PluginsSettings> pluginsSettings, IPersistorService persistorService, ILogger<GetCredentialByIdConvertedHandler> logger) 
        : base(serviceProvider, mapper, pluginsSettings)
    {
        _persistorService = persistorService;
        _logger = logger;
    }

    public Task<CredentialsConvertedDto> Handle(GetCredentialByPlugInNameConvertedQuery request, CancellationToken cancellationToken)
    {
        // If the name does not parse, the result is null and this AutodeskCloud default
        // is not used for the lookup.
        PluginType pType = PluginType.AutodeskCloud;
        try
        {
            // TryGetEnumBy decides which names are accepted. When it fails, the handler returns
            // before it reads storage at all.
            if (!EnumExtension.TryGetEnumBy(request.PlugInName, out pType))
                return Task.FromResult<CredentialsConvertedDto>(null);
            var creds = _persistorService.GetCredentialsByPlugin(pType);
            if (creds != null && creds.Count > 0)
            {
                // Only the first entry is used when a plugin has several credentials, so which one
                // is returned depends on the order the persistor gives.
                var item = creds.FirstOrDefault();
                // The Id is read by reflection under the name "Id", so the list's element type
                // must expose an int Id. Otherwise the cast or the null property throws, and the
                // catch block turns that into a null result.
                System.Reflection.PropertyInfo prop = item.GetType().GetProperty("Id");
                int id = (int)prop.GetValue(item, null);
                // Loading again by id hands GetCredentialObject a Credential, the same input the
                // by-id handler passes.
                var cred = _persistorService.GetCredentialById(id);
                return Task.FromResult(cred != null ? GetCredentialObject(cred) : null);
            }
            return Task.FromResult<CredentialsConvertedDto>(null);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetCredentialByIdConvertedQuery error");
        }
        return Task.FromResult<CredentialsConvertedDto>(null);
    }
}
