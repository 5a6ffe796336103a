/*
 * Answers a MediatR query for one stored credential by its numeric id and returns it in converted
 * form through the inherited GetCredentialObject. A missing record or any exception gives a null
 * result instead of a thrown error.
 */
using AutoMapper;

using MediatR;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public class GetCredentialByIdConvertedHandler : BaseCredentialsExtensions, IRequestHandler<GetCredentialByIdConvertedQuery, CredentialsConvertedDto>
{
    private readonly IPersistorService _persistorService;
    private readonly ILogger<GetCredentialByIdConvertedHandler> _logger;

    public GetCredentialByIdConvertedHandler(IServiceProvider serviceProvider, IMapper mapper, IOptions<PluginsSettings> pluginsSettings, IPersistorService persistorService, ILogger<GetCredentialByIdConvertedHandler> logger) 
        : base(serviceProvider, mapper, pluginsSettings)
    {
        _persistorService = persistorService;
        _logger = logger;
    }

    public Task<CredentialsConvertedDto> Handle(GetCredentialByIdConvertedQuery request, CancellationToken cancellationToken)
    {
        try
        {
            Credential? cred = _persistorService.GetCredentialById(request.Id);

            // The null check means GetCredentialObject is only called when a record exists. The
            // returned Task is already completed, because all the work here is synchronous.
            return Task.FromResult(cred != null ? GetCredentialObject(cred) : null);
        }
        catch (Exception e)
        {
            // The error is logged and swallowed, so the caller gets null both for "not found" and
            // for "failed" and cannot tell the two apart.
            _logger.LogError(e, "GetCredentialByIdConvertedQuery error");
        }
        return Task.FromResult<CredentialsConvertedDto>(null);
    }
}
