/*
 * Reports how many credentials the persistence service holds, wrapped in a
 * PluginsRecordsResponseDto. The parameterless query needs no input, and the count is read
 * synchronously and returned as a completed task.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using System;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries
{
    public record GetCredentialsRecordsQuery() : IRequest<PluginsRecordsResponseDto>;

    public class GetCredentialsRecordsHandler : IRequestHandler<GetCredentialsRecordsQuery, PluginsRecordsResponseDto>
    {
        private readonly IPersistorService _persistorService;
        private readonly IServiceRequestSettings _serviceRequest;

        #region ctor

        public GetCredentialsRecordsHandler(IPersistorService persistorService, IServiceRequestSettings serviceRequest)
        {
            _persistorService = persistorService;
            _serviceRequest = serviceRequest;
        }

        #endregion ctor

        public Task<PluginsRecordsResponseDto> Handle(GetCredentialsRecordsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var allNumberOfCredentials = _persistorService.GetNumberOfCredentials();

                PluginsRecordsResponseDto result = new PluginsRecordsResponseDto
                {
                    PluginsRecords = allNumberOfCredentials,
                };
                return Task.FromResult(result);
            }
            catch (Exception)
            {
                // A bare throw rethrows the persistence error unchanged, with its original stack
                // trace.
                throw;
            }
        }
    }
}
