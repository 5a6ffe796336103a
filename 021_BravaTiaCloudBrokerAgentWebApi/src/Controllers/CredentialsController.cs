/*
 * Exposes credential and protect-setting operations over HTTP by turning each request into a
 * MediatR query or command and sending it through the Sender that BaseController provides. Route
 * values reach the message in one of two ways: they are passed to a query or command constructor,
 * or they are written onto the bound command's Id before it is sent. Some actions wrap the send in
 * try/catch, answering "Success" text when it completes and 403 with the exception message when it
 * throws. The other actions let exceptions leave the action and return the handler's result, or an
 * empty 200.
 */
using Microsoft.AspNetCore.Mvc;
using MediatR;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddCredentialsCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.CheckCredentialsCommands.CheckCredentialsPluginByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.DeleteCredentialsByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.ReleaseCredentialsByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.PauseCredentialsByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.SyncCredentialsByIdCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.UpdateCredentialsCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;
using BravaTia.CloudBrokerAgent.Helpers.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using System;
using System.Threading.Tasks;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.AddProtectCommand;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Commands.DeleteCredentialsByPluginCommand;
using BravaTia.CloudBrokerAgent.Application.Common.Models;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers
{
    public class CredentialsController : BaseController
    {
        /// <summary>
        /// The ISender is handed to the base class, which exposes it as Sender; every action below
        /// depends on that property.
        /// </summary>
        public CredentialsController(ISender sender) : base(sender) { }

        [HttpGet("records")]
        [ProducesResponseType(200, Type = typeof(PluginsRecordsResponseDto))]
        [ProducesResponseType(404, Type = typeof(PluginsRecordsResponseDto))]
        public async Task<ActionResult<PluginsRecordsResponseDto>> GetPluginRecords()
        {
            try
            {
                // Whatever the handler returns is wrapped in 200 by Ok. Any exception from the
                // send, whatever its type, goes to the catch below.
                var response = await Sender.Send(new GetCredentialsRecordsQuery());
                return Ok(response);
            }
            catch (Exception e)
            {
                // The body is only the exception message, sent with status 403 whatever the cause
                // of the failure.
                return StatusCode(403, e.Message);
            }
        }

        [HttpPost("protect")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> SaveProtect([FromBody] AddEditProtectCommand command)
        {
            try
            {
                // The command is bound from the request body and sent as is, with no route value
                // added.
                await Sender.Send(command);
                return Ok("Success");
            }
            catch (Exception e)
            {
                return StatusCode(403, e.Message);
            }
        }

        [HttpGet("protect/{plugin}")]
        [ProducesResponseType(200, Type = typeof(ProtectCredentialsDto))]
        [ProducesResponseType(404, Type = typeof(ProtectCredentialsDto))]
        public async Task<ActionResult<ProtectCredentialsDto>> GetProtectCredentials(string plugin)
        {
            // The route segment is passed as a raw string rather than parsed into PluginType as
            // the plugins/{plugin} route does. With no try/catch, a failure leaves this action as
            // an exception.
            var response = await Sender.Send(new GetProtectCredentialByPluginQuery(plugin));
            return response;
        }
  
        [HttpGet("protectbyid/{id}")]
        [ProducesResponseType(200, Type = typeof(ProtectCredentialsDto))]
        [ProducesResponseType(404, Type = typeof(ProtectCredentialsDto))]
        public async Task<ActionResult<ProtectCredentialsDto>> GetProtectCredentialsById(int id)
        {
            // The handler's result is converted implicitly to ActionResult<ProtectCredentialsDto>,
            // which MVC writes as the response value.
            return await Sender.Send(new GetProtectCredentialByPluginIdQuery(id));
        }

        [HttpGet("dto/{id}")]
        [ProducesResponseType(200, Type = typeof(CredentialsResponseDto))]
        [ProducesResponseType(404, Type = typeof(CredentialsResponseDto))]
        public async Task<ActionResult<CredentialsResponseDto>> GetCredentialsById(int id)
        {
            // The same id shape as the {id} route below is sent to a different query, which
            // returns CredentialsResponseDto instead of ExternalCredentialsDto.
            return await Sender.Send(new GetCredentialByPluginIdQuery(id));
        }

        [HttpGet("{id}")]
        [ProducesResponseType(200, Type = typeof(CredentialsResponseDto))]
        [ProducesResponseType(404, Type = typeof(CredentialsResponseDto))]
        public async Task<ActionResult<ExternalCredentialsDto>> GetCredentialById(int id)
        {
            return await Sender.Send(new GetCredentialDataByIdQuery(id));
        }

        [HttpGet("pluginssso/{plugin}")]
        [ProducesResponseType(200, Type = typeof(SSODorpDownDto))]
        [ProducesResponseType(404, Type = typeof(SSODorpDownDto))]
        public async Task<ActionResult<SSODorpDownDto>> GetCredentialsSSO(string plugin)
        {
            // The plugin name is passed through as a string, just as the protect/{plugin} route
            // passes it.
            return await Sender.Send(new GetCredentialsByPluginSSOQuery(plugin));
        }

        [HttpGet("plugins/{plugin}")]
        [ProducesResponseType(200, Type = typeof(CredentialsResponseDto))]
        [ProducesResponseType(404, Type = typeof(CredentialsResponseDto))]
        public async Task<ActionResult<CredentialsResponseDto>> GetCredentials(PluginType plugin)
        {
            // Model binding converts the route segment to PluginType, accepting either the enum
            // member's name or its numeric value.
            return await Sender.Send(new GetCredentialsByPluginQuery(plugin));
        }

        [HttpGet("pluginbyname/{plugin}")]
        [ProducesResponseType(200, Type = typeof(CredentialsResponseDto))]
        [ProducesResponseType(404, Type = typeof(CredentialsResponseDto))]
        public async Task<ActionResult<CredentialsConvertedDto>> GetCredentials(string plugin)
        {
            // This overload shares the name GetCredentials with the action above, but its distinct
            // route keeps the two apart.
            return await Sender.Send(new GetCredentialByPlugInNameConvertedQuery(plugin));
        }

        [HttpPost]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> SaveCredentials(AddCredentialsCommand command)
        {
            try
            {
                // A successful send answers with the text "Success" rather than an empty body.
                await Sender.Send(command);
                return Ok("Success");
            }
            // A request its validators refuse goes on to the exception filter, which answers 400.
            catch (Exception e) when (e is not FluentValidation.ValidationException)
            {
                return StatusCode(403, e.Message);
            }
        }

        [HttpPost("{id}/pause")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> PauseCredentials(int id)
        {
            try
            {
                // Only the id travels to the handler; the request has no body.
                await Sender.Send(new PauseCredentialsByIdCommand(id));
                return Ok("Success");
            }
            catch (Exception e)
            {
                return StatusCode(403, e.Message);
            }
        }

        [HttpPost("{id}/release")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> ReleaseCredentials(int id)
        {
            try
            {
                // Release follows the same pattern as pause: id only, "Success" on completion, 403
                // with the message on any exception.
                await Sender.Send(new ReleaseCredentialsByIdCommand(id));
                return Ok("Success");
            }
            catch (Exception e)
            {
                return StatusCode(403, e.Message);
            }
        }

        [HttpPost("{id}/sync")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> SyncCredentials(int id)
        {
            // Sync answers with an empty 200 once the send returns, and it has no catch, so
            // handler failures propagate. Progress is read through the sync/status route below.
            await Sender.Send(new SyncCredentialsByIdCommand(id));
            return Ok();
        }


        [HttpGet("{id}/sync/status")]
        [ProducesResponseType(200, Type = typeof(ScanStatusDto))]
        [ProducesResponseType(404, Type = typeof(BaseResponse))]
        public async Task<ActionResult<ScanStatusDto>> GetScanStatusByCredentialId(int id)
        {
            // The scan status is looked up by the credential id from the route.
            return await Sender.Send(new GetScanStatusByCredentialId(id));
        }

        [HttpPut("{credentialId}")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> UpdateCredentials(int credentialId, UpdateCredentialsCommand command)
        {
            // The route id overwrites any Id in the body, so /5 with a body Id of 9 updates
            // credential 5. The assignment has to happen before Send for the handler to see it.
            command.Id = credentialId;
            await Sender.Send(command);
            return Ok();
        }

        [HttpPost("plugins/{credentialsId}/connection")]
        [ProducesResponseType(200, Type = typeof(BaseResponse))]
        public async Task<IActionResult> CredentialsCheckConnection(int credentialsId, 
            CheckCredentialsPluginByIdCommand command)
        {
            // As with update, the route value replaces the body's Id before the command is sent.
            command.Id = credentialsId;

            // Any result the handler produces is discarded here; on completion the caller gets an
            // empty 200.
            await Sender.Send(command);

            return Ok();
        }

        [HttpDelete("{id}")]
        [ProducesResponseType(200, Type = typeof(void))]
        public async Task<IActionResult> DeleteCredentials(int id)
        {
            // Deletion is by credential id; exceptions propagate because there is no catch.
            await Sender.Send(new DeleteCredentialsByIdCommand(id));
            return Ok();
        }

        [HttpDelete("plugins/{plugin}")]
        [ProducesResponseType(200, Type = typeof(void))]
        [ProducesResponseType(404, Type = typeof(BaseResponse))]
        public async Task<IActionResult> DeleteCredentialsByPlugin(PluginType plugin)
        {
            // The plugin segment binds to PluginType, as in GET plugins/{plugin}, and the command
            // removes credentials for that plugin.
            await Sender.Send(new DeleteCredentialsByPluginCommand(plugin));
            return Ok();
        }
    }
}
