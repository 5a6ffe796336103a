/*
 * Declares a MediatR query for protected credentials by plugin id, with an optional customer name.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetProtectCredentialByPluginIdQuery(int Id, string CustomerName = null) : IRequest<ProtectCredentialsDto>;
