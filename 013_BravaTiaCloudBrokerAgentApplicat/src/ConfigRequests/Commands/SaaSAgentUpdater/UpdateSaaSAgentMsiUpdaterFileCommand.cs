using MediatR;
using Microsoft.AspNetCore.Http;
using System.IO;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater
{
    /// <summary>
    /// Command to upload a new SaaS Agent MSI updater file
    /// </summary>
    public record UpdateSaaSAgentMsiUpdaterFileCommand(IFormFile File, CancellationToken CancellationToken) : IRequest;
}
