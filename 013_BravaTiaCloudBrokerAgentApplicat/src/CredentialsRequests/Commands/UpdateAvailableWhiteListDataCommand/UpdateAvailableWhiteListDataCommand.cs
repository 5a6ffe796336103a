/*
 * Request carrying a credential id and the whitelist strings to store for it.
 */
using MediatR;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateAvailableWhiteListDataCommand;

[ExcludeFromCodeCoverage]
public record UpdateAvailableWhiteListDataCommand(int CredentialId, IList<string> WhiteListData) : IRequest;
