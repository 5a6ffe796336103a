/*
 * Answers a MediatR query for the stored credentials of one plugin type, returned as converted
 * DTOs. Handle asks the persistor service for credentials matching request.Plugin and converts
 * each through GetCredentialObject. It forces IsEnabled to true on each result. The list is built
 * synchronously and returned in an already completed task.
 */
using MediatR;
using System.Collections.Generic;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
public record GetAllCredentialsByPluginQuery(BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums.PluginType Plugin, String CustomerName = null) : IRequest<IList<CredentialsConvertedDto>>;

public class GetAllCredentialsByPluginQueryHandler : BaseCredentialsExtensions, IRequestHandler<GetAllCredentialsByPluginQuery, IList<CredentialsConvertedDto>>
{
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPersistorService _persistorService;
    public GetAllCredentialsByPluginQueryHandler(IServiceProvider serviceProvider, 
        AutoMapper.IMapper mapper, 
        Microsoft.Extensions.Options.IOptions<BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings.PluginsSettings> pluginsSettings,
        IPersistorService persistorService, IServiceRequestSettings serviceRequest)
        : base(serviceProvider, mapper, pluginsSettings)
    {
        _serviceRequest = serviceRequest;
        _persistorService = persistorService;
    }

    public Task<IList<CredentialsConvertedDto>> Handle(GetAllCredentialsByPluginQuery request, CancellationToken cancellationToken)
    {
        const Boolean validToken = true;
        // Filtering by plugin happens in the persistor service, not in this loop.
        var credentials = _persistorService.GetCredentialsByPlugin(request.Plugin);
        var credentialsExtendedConnector = new List<CredentialsConvertedDto>();
        foreach (var credential in credentials)
        {
            var credentialModel = GetCredentialObject(credential);
            // This overrides the stored IsEnabled value, so every returned item reports true.
            credentialModel.IsEnabled = validToken;
            credentialsExtendedConnector.Add(credentialModel);
        }
        // When the plugin has no credentials, the result is an empty list, not null.
        return Task.FromResult<IList<CredentialsConvertedDto>>(credentialsExtendedConnector);
    }
}
