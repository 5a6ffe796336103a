/*
 * Writes a usage report JSON string into the local storage folder, asking MediatR for the folder
 * path first and naming the file after the credential, e.g. credential "Main" gives
 * UsageReport_Main.json.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;

public class AddJsonFileToLocalStorageForUsageCommandHandler : IRequestHandler<AddJsonFileToLocalStorageForUsageCommand>
{
    private IMediator _mediator;

    public AddJsonFileToLocalStorageForUsageCommandHandler(IMediator mediator)
    {
        _mediator = mediator;
    }

    public async Task Handle(AddJsonFileToLocalStorageForUsageCommand request, CancellationToken cancellationToken)
    {
        string fileName = "UsageReport_" + request.CredentialName + ".json";
        var location = await _mediator.Send(new GetLocalStorageFileLocationCommand(), cancellationToken);
        Directory.CreateDirectory(location);
        string filePath = Path.Combine(location, fileName);
        // FileMode.Create overwrites any existing report for the same credential instead of
        // appending to it.
        await using FileStream fileStream =
            new(filePath, FileMode.Create, FileAccess.Write);
        // await using disposes the writer before the stream, so the buffered text is flushed into
        // the file.
        await using var writer = new StreamWriter(fileStream);
        await writer.WriteAsync(request.JsonString);
    }
}
