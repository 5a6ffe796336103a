using MediatR;
using System.Runtime.CompilerServices;

namespace CloudBrokerAgentUI.Core.Services.SaaSIntegrationServices.IntegrationRequests.Commands
{
    /// <summary>
    /// Command to execute integration process
    /// </summary>
    public record ExecuteIntegrationProcessCommand(string serviceUrl) : IRequest<ExecuteIntegrationProcessResult>;

    /// <summary>
    /// Result of integration process execution
    /// </summary>
    public record ExecuteIntegrationProcessResult(
        bool Succeeded,
        string Message
    );
}
