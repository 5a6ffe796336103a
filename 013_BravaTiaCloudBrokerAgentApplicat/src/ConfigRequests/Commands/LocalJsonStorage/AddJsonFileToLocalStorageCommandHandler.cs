/*
 * Writes a JSON string to "<credential name>.json" inside a storage folder whose path comes from
 * the mediator, creating that folder if needed. The resolved path must stay inside the folder, and
 * an existing file of the same name is overwritten.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;

/// <summary>
/// Handler for adding JSON string to a local file
/// </summary>
public class AddJsonFileToLocalStorageCommandHandler(
    IMediator mediator
    ) : IRequestHandler<AddJsonFileToLocalStorageCommand>
{
    /// <summary>
    /// Handles the AddJsonFileToLocalStorageCommand by saving the JSON string to a file
    /// </summary>
    public async Task Handle(AddJsonFileToLocalStorageCommand request, CancellationToken cancellationToken)
    {
        var fileName = request.CredentialName + ".json";
        var filesLocation = await mediator.Send(new GetLocalStorageFileLocationCommand(), cancellationToken);
        Directory.CreateDirectory(filesLocation);
        var baseFullPath = Path.GetFullPath(filesLocation);
        var fullPath = Path.GetFullPath(Path.Combine(baseFullPath, fileName));
        var relativePath = Path.GetRelativePath(baseFullPath, fullPath);
        // A relative path of "..", one starting with ".." and a separator, or a rooted one means
        // the name left the folder; "../x" becomes "../x.json" and is rejected.
        if (relativePath == ".."
            || relativePath.StartsWith(".." + Path.DirectorySeparatorChar, StringComparison.Ordinal)
            || relativePath.StartsWith(".." + Path.AltDirectorySeparatorChar, StringComparison.Ordinal)
            || Path.IsPathRooted(relativePath))
        {
            throw new ArgumentException("Credential name resolves to a location outside the local storage folder.", nameof(request));
        }
        // FileMode.Create truncates any earlier content of the file.
        await using var fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
        await using var writer = new StreamWriter(fileStream);
        await writer.WriteAsync(request.JsonString);
    }
}
