/*
 * MediatR request for one credential, by id and customer name, as a converted DTO.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetCredentialByIdConvertedQuery(int Id, string CustomerName) : IRequest<CredentialsConvertedDto>;
