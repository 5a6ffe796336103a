using AutoMapper;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

/// <summary>
/// Handler for processing requests to get sync status by credential id.
/// </summary>
public class GetSyncStatusByCredentialIdHandler : IRequestHandler<GetScanStatusByCredentialId, ScanStatusDto>
{
    private readonly IPersistorService _persistorService;
    private readonly IMapper _mapper;

    /// <summary>
    ///     constructor.
    /// </summary>
    /// <param name="persistorService">persistor service</param>
    /// <param name="mapper">mapper object</param>
    public GetSyncStatusByCredentialIdHandler(IPersistorService persistorService, IMapper mapper)
    {
        _persistorService = persistorService;
        _mapper = mapper;
    }

    /// <summary>
    /// process sync status request.
    /// </summary>
    /// <param name="request">request with credential id</param>
    /// <param name="cancellationToken">cancellation token</param>
    /// <returns>plugin scanStatus</returns>
    public Task<ScanStatusDto> Handle(GetScanStatusByCredentialId request, CancellationToken cancellationToken)
    {
        // The persistor call is not awaited; the result is read synchronously and the handler
        // wraps it with Task.FromResult.
        var credential = _persistorService.GetCredentialById(request.CredentialId);
        // Unlike the credential lookups, a missing credential here throws NotFoundException
        // instead of returning null.
        if (credential == null)
        {
            throw new NotFoundException();
        }
        
        ScanStatus scanStatus = credential.ScanStatus;
        
        // Only the ScanStatus value object is mapped; nothing else from the credential reaches the
        // DTO.
        var scanStatusDto = _mapper.Map<ScanStatusDto>(scanStatus);
        
        return Task.FromResult(scanStatusDto);
    }
}
