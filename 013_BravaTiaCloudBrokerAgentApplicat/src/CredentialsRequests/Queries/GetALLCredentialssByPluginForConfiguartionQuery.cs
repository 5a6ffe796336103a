/*
 * Answers a MediatR query for every stored credential, whatever its plugin, as converted DTOs.
 * Handle reads all credentials from the persistor service and converts each through
 * GetCredentialObject. It forces IsEnabled to true on each result. The list is built synchronously
 * and wrapped in an already completed task.
 */
using MediatR;
using System.Collections.Generic;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
public record GetAllCredentialsByPluginForConfiguartionQuery(String CustomerName = null) : IRequest<IList<CredentialsConvertedDto>>;

public class GetAllCredentialsByPluginForConfiguartionQueryHandler : BaseCredentialsExtensions, IRequestHandler<GetAllCredentialsByPluginForConfiguartionQuery, IList<CredentialsConvertedDto>>
{
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPersistorService _persistorService;
    public GetAllCredentialsByPluginForConfiguartionQueryHandler(IServiceProvider serviceProvider, 
        AutoMapper.IMapper mapper, 
        Microsoft.Extensions.Options.IOptions<BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings.PluginsSettings> pluginsSettings,
        IPersistorService persistorService, IServiceRequestSettings serviceRequest)
        : base(serviceProvider, mapper, pluginsSettings)
    {
        _serviceRequest = serviceRequest;
        _persistorService = persistorService;
    }

    public Task<IList<CredentialsConvertedDto>> Handle(GetAllCredentialsByPluginForConfiguartionQuery request, CancellationToken cancellationToken)
    {
        const Boolean validToken = true;
        var credentials = _persistorService.GetAllCredentials();
        var credentialsExtendedConnector = new List<CredentialsConvertedDto>();
        foreach (var credential in credentials)
        {
            var credentialModel = GetCredentialObject(credential);
            // This replaces the IsEnabled value GetCredentialObject copied from the stored
            // credential, so every returned item reports true.
            credentialModel.IsEnabled = validToken;
            credentialsExtendedConnector.Add(credentialModel);
        }
        // When no credentials are stored, the result is an empty list, not null.
        return Task.FromResult<IList<CredentialsConvertedDto>>(credentialsExtendedConnector);
    }
}
