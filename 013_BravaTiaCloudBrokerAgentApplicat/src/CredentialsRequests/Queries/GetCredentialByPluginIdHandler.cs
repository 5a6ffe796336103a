/*
 * Returns one stored credential, looked up by id, inside a CredentialsResponseDto list. The record
 * is mapped to ExternalCredentialsDto with AutoMapper and gets the SSO dropdown options for its
 * plugin type. When no record matches, nothing is added to the response.
 */
using AutoMapper;

using MediatR;

using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetCredentialByPluginIdQuery(int Id, string CustomerName = null) : IRequest<CredentialsResponseDto>;



public class GetCredentialByPluginIdHandler : IRequestHandler<GetCredentialByPluginIdQuery, CredentialsResponseDto>
{
    private readonly IServiceRequestSettings _serviceRequest;
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;

    public GetCredentialByPluginIdHandler(IServiceRequestSettings serviceRequest, IPersistorService persistorService, IMapper mapper)
    {
        _serviceRequest = serviceRequest;
        _persistorService = persistorService;
        _mapper = mapper;
    }

    public Task<CredentialsResponseDto> Handle(GetCredentialByPluginIdQuery request, CancellationToken cancellationToken)
    {
        CredentialsResponseDto response = new CredentialsResponseDto();
        var isActivated = true;

        Credential? credential = _persistorService.GetCredentialById(request.Id);

        if (credential == null)
        {
            // The newly constructed response goes back unchanged, so the caller sees whatever
            // CredentialsList the DTO's constructor sets up, not null.
            return Task.FromResult(response);
        }

        ExternalCredentialsDto cre = _mapper.Map<ExternalCredentialsDto>(credential);

        // The options depend on the plugin type carried by the mapped DTO, not on anything in the
        // request.
        cre.SSODorpDownDto = GetSSODorpDown(cre.PluginType);

        if (!isActivated)
        {
            cre.ScanStatus.Status = SyncStatus.Pending;
        }

        response.CredentialsList.Add(cre);

        return Task.FromResult(response);
    }

    /// <summary>
    /// A plugin type gets real choices only when PluginOptionAttribute marks SSO as available and
    /// the type is AutodeskCloud; those choices come from AutodeskAuthFactory. Every other type
    /// gets an empty option list, never null, so callers can bind it directly.
    /// </summary>
    private static SSODorpDownDto GetSSODorpDown(PluginType pluginType)
    {
        if (!PluginOptionAttribute.IsSSOAvailable(pluginType))
        {
            return new SSODorpDownDto() { Options = [] };
        }
        if (pluginType != PluginType.AutodeskCloud)
        {
            return new SSODorpDownDto() { Options = [] };
        }

        return new SSODorpDownDto() { Options = AutodeskAuthFactory.GetAvailableAuthMethods() };
    }
}
