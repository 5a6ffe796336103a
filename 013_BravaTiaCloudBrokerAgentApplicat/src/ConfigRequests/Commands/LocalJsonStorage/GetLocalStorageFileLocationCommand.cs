/*
 * Resolves the local storage folder from configured settings, anchoring a relative path at the
 * application's base directory, and makes sure the folder exists before returning it.
 */
using MediatR;
using Microsoft.Extensions.Options;
using BravaTia.CloudBrokerAgent.Application.Common.Models.Settings;
using BravaTia.CloudBrokerAgent.Helpers;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;

public record GetLocalStorageFileLocationCommand : IRequest<string>
{
}

public class GetLocalStorageFileLocationHandler : IRequestHandler<GetLocalStorageFileLocationCommand, string>
{
    private IOptions<LocalStorageSettings> ls;

    public GetLocalStorageFileLocationHandler(IOptions<LocalStorageSettings> options)
    {
        ls = options;
    }

    public Task<string> Handle(GetLocalStorageFileLocationCommand request, CancellationToken cancellationToken)
    {
        string configuredPath = ls.Value.Path;
        // A relative value such as "Reports" becomes Reports under AppContext.BaseDirectory; a
        // rooted path is used unchanged.
        string fullPath = (Path.IsPathRooted(configuredPath))
            ? configuredPath
            : Path.Combine(AppContext.BaseDirectory, configuredPath);

        // CreateDirectory also creates missing parent folders and does nothing when the folder
        // already exists.
        Directory.CreateDirectory(fullPath);

        return Task.FromResult(fullPath);
    }
}
