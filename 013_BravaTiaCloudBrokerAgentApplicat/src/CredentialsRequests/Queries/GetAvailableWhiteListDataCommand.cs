/*
 * MediatR request for the listed tenants data of one credential id.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetAvailableWhiteListDataCommand(Int32 CredentialId) : IRequest<ListedTenantsData>
{

}
