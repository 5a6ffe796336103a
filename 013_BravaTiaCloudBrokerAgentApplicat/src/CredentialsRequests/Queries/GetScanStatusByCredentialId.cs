using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

/// <summary>
/// Request to retrieve sync status by credential id.
/// </summary>
/// <param name="CredentialId">credential identifier</param>
public record GetScanStatusByCredentialId
(
    int CredentialId
) : IRequest<ScanStatusDto?>;
