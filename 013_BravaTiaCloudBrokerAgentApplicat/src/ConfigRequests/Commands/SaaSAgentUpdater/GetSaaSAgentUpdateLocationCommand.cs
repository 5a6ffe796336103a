/*
 * Resolves the updater MSI directory from settings, turning a relative path into one under the
 * application base directory, and makes sure the folder exists before returning it. The delete and
 * start handlers both use this as their shared location.
 */
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;
using System.IO;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater
{
    /// <summary>
    /// Command to get the configured SaaS Agent update location
    /// </summary>
    public record GetSaaSAgentUpdateLocationCommand : IRequest<string>;

    /// <summary>
    /// Handler for getting the configured SaaS Agent update location
    /// </summary>
    public class GetSaaSAgentUpdateLocationHandler : IRequestHandler<GetSaaSAgentUpdateLocationCommand, string>
    {
        private readonly IOptions<SaaSAgentUpdaterSettings> _settings;

        public GetSaaSAgentUpdateLocationHandler(IOptions<SaaSAgentUpdaterSettings> options)
        {
            _settings = options;
        }

        public Task<string> Handle(GetSaaSAgentUpdateLocationCommand request, CancellationToken cancellationToken)
        {
            var safePath = _settings.Value.MsiExeUpdaterFilePath;
            // For example, a setting of Updates becomes an Updates folder under
            // AppContext.BaseDirectory, while an absolute path is used unchanged. CreateDirectory
            // does nothing if the folder already exists.
            var fullSafePath = Path.IsPathRooted(safePath) ? safePath : Path.Combine(AppContext.BaseDirectory, safePath);
            Directory.CreateDirectory(fullSafePath);

            return Task.FromResult(fullSafePath);
        }
    }
}
