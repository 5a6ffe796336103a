using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;

/// <summary>
/// Command to save a JSON string to a local file
/// </summary>
public record AddJsonFileToLocalStorageCommand(
    string CredentialName,
    string JsonString
) : IRequest;
