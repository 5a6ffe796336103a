/*
 * Answers GetAvailableWhiteListDataCommand by reading the ListedTenantsData for the requested
 * credential id from the persistor service. The lookup runs synchronously, and its result is
 * returned as-is inside a completed task.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public class GetAvailableWhiteListDataQueryHandler : IRequestHandler<GetAvailableWhiteListDataCommand, ListedTenantsData>
{
    private IPersistorService _persistorService;

    public GetAvailableWhiteListDataQueryHandler(IPersistorService persistorService)
    {
        _persistorService = persistorService;
    }

    public Task<ListedTenantsData> Handle(GetAvailableWhiteListDataCommand request, CancellationToken cancellationToken)
    {
        return Task.FromResult(_persistorService.GetListedTenantsDataByCredentialId(request.CredentialId));
    }
}
