/*
 * Declares a MediatR request that takes a credential id and returns ListedTenantsData.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ImportAvailableWhiteListDataCommand;

        public record ImportAvailableWhiteListDataCommand(int CredentialId) : IRequest<ListedTenantsData>;
