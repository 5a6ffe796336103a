using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

/// <summary>
/// Request to retrieve protect credentials by plugin name and optional customer name.
/// </summary>
/// <param name="PlugInName"></param>
/// <param name="CustomerName"></param>
public record GetProtectCredentialByPluginQuery
(
    string PlugInName,
    string? CustomerName = null
) : IRequest<ProtectCredentialsDto?>;
