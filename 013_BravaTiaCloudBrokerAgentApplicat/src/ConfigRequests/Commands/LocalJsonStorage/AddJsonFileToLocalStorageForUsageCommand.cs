using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;

/// <summary>
/// Command to save a JSON string to a local file for usage data
/// </summary>
public record AddJsonFileToLocalStorageForUsageCommand(
    string CredentialName,
    string JsonString
) : IRequest;
