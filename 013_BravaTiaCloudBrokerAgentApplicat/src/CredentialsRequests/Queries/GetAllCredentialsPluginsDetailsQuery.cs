/*
 * Builds a PluginCredentialDetailsDto for every stored credential, adding the name of the server
 * its plugin reports. Each DTO is mapped straight from the entity. ServerName comes from
 * converting the credential through GetCredentialObject and awaiting its plugin's GetServerAsync.
 * Servers are queried one at a time in loop order.
 */
using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetAllCredentialsPluginsDetailsQuery(string CustomerName = null) : IRequest<IList<PluginCredentialDetailsDto>>;

public class GetAllCredentialsPluginsDetailsHandler :BaseCredentialsExtensions, IRequestHandler<GetAllCredentialsPluginsDetailsQuery, IList<PluginCredentialDetailsDto>>
{
    private readonly IPersistorService _persistorService;

    public GetAllCredentialsPluginsDetailsHandler(IServiceProvider serviceProvider, 
        IMapper mapper, 
        Microsoft.Extensions.Options.IOptions<BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings.PluginsSettings> pluginsSettings,
        IPersistorService persistorService)
        : base(serviceProvider, mapper, pluginsSettings)
        {
            _persistorService = persistorService;
        }

    public async Task<IList<PluginCredentialDetailsDto>> Handle(GetAllCredentialsPluginsDetailsQuery request, CancellationToken cancellationToken)
    {
        var credentials = _persistorService.GetAllCredentials();

        var credentialsExtendedConnector = new List<PluginCredentialDetailsDto>();

        foreach (var cred in credentials)
        {
            // Apart from ServerName, every field comes from the raw entity, not from the converted
            // credential.
            var model = Mapper.Map<PluginCredentialDetailsDto>(cred);

            // This runs a full conversion per credential before the server call. An exception from
            // either step propagates and ends the whole query.
            var server = await GetCredentialObject(cred).Plugin.GetServerAsync();

            model.ServerName = server.Name;

            credentialsExtendedConnector.Add(model);
        }

        return credentialsExtendedConnector;
    }

}
