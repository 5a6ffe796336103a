/*
 * Forwards whitelist operations for a credential to MediatR. Each action builds a command from the
 * route's credential id, plus the posted list for updates, and sends it. The handler's result is
 * returned unchanged.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ImportAvailableWhiteListDataCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateAvailableWhiteListDataCommand;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers;

public class WhiteListController : BaseController
{
    public WhiteListController(ISender sender) : base(sender)
    {
    }

    [HttpPost("ImportByCredentialId/{credentialId}")]
    public async Task<ListedTenantsData> ImportWhiteListData(int credentialId)
    {
        // Import is a POST because it creates state, unlike the GET below that reads it.
        return await Sender.Send(new ImportAvailableWhiteListDataCommand(credentialId));
    }

    [HttpGet("ByCredentialId/{credentialId}")]
    public async Task<ListedTenantsData> GetWhiteListData(int credentialId)
    {
        // Sends the command found in the Queries namespace and returns its ListedTenantsData.
        return await Sender.Send(new GetAvailableWhiteListDataCommand(credentialId));
    }

    [HttpPost("UpdateByCredentialId/{credentialId}")]
    public async Task UpdateWhiteListData(int credentialId, [FromBody] IList<string> whiteListedData)
    {
        // Returns no payload; a Task-returning action yields an empty 200 once the command
        // completes.
        await Sender.Send(new UpdateAvailableWhiteListDataCommand(credentialId, whiteListedData));
    }
}
