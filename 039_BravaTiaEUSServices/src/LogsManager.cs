/*
 * Reads the minimum log level an agent uses by asking the agents hub connection manager with a
 * username, the authentication provider's customer ID and a host name. Failures are caught and
 * returned as a 500 fail result.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using BravaTia.Shared.Domain;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.DI;
using BravaTia.EUS.Orchestration.Dependencies.SignalR;

namespace BravaTia.EUS.Services;

public class LogsManager : ILogsManager
{
    private readonly ILogger _logger;
    private readonly IAgentsHubMethods _agentsHubMethods;
    private readonly IAgentsHubConnectionManager _agentsHubConnectionManager;
    private readonly IAuthenticationProvider _authenticationProvider;

    public LogsManager(ILogger logger, IAgentsHubMethods agentsHubMethods, IAgentsHubConnectionManager agentsHubConnectionManager, IAuthenticationProvider authenticationProvider)
    {
        _logger = logger;
        _agentsHubMethods = agentsHubMethods;
        _agentsHubConnectionManager = agentsHubConnectionManager;
        _authenticationProvider = authenticationProvider;
    }

    public async Task<ServiceResult<string>> GetAgentMinimumLogLevel(string username, string hostName)
    {
        try
        {
            var response = ServiceResult<string>.Create();
            // CustomerId is read from the authentication provider at call time, not passed by the
            // caller.
            var loggingLevel = await _agentsHubConnectionManager.GetAgentMinimumLogLevel(username, _authenticationProvider.CustomerId, hostName);
            return response.SuccessResult(loggingLevel, HttpStatusCode.OK);
        }
        catch (Exception ex)
        {
            // Any exception, including one from reading CustomerId, is logged with the username
            // and host name, and its message is returned.
            _logger.Error(ex, FunctionalPart.Logging, "Failed to GetAgentMinimumLogLevel", username, hostName);
            return ServiceResult<string>.Create().FailResult(ex.Message, HttpStatusCode.InternalServerError);
        }
    }
}
