/*
 * Answers the system config query with fixed values: cloud mode off, security off and an empty
 * security URL.
 */
using Microsoft.Extensions.Configuration;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;

public record GetSystemConfigsQuery : IRequest<SystemConfigResponseDto>;

public class GetSystemConfigsHandler(IConfiguration configuration) : IRequestHandler<GetSystemConfigsQuery, SystemConfigResponseDto>
{
    public Task<SystemConfigResponseDto> Handle(GetSystemConfigsQuery request, CancellationToken cancellationToken)
    {
        var model = new SystemConfigResponseDto
        {
            IsCloudMode = false,
            SecurityUrl = "",
            UseSecurity = false
        };

        // The task is already completed, so awaiting callers continue synchronously.
        return Task.FromResult(model);
    }
}
