/*
 * Exposes HTTP endpoints for reading, testing, saving, updating and deleting broker hub receiver
 * configurations, and for reading and setting the chrome debug flag. Each action builds a MediatR
 * request from query or body data and forwards it through the sender, so the handlers hold all the
 * logic. Only the default-config action answers without a handler. The update and delete actions
 * turn a KeyNotFoundException into a 404 and any other exception into a status code that carries
 * the exception message.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;
using BravaTia.CloudBrokerAgent.Domain.Responses;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers;

public class BrokerhubReceiversController : BaseController
{
    #region variables
    /// <summary>
    /// Holds the same sender instance as the inherited Sender property, and the actions use the two
    /// interchangeably.
    /// </summary>
    private readonly ISender _sender;

    #endregion variables

    public BrokerhubReceiversController(ISender sender) : base(sender)
    {
        _sender = sender;
    }

    [HttpGet("system")]
    [ProducesResponseType(200, Type = typeof(SystemConfigResponseDto))]
    public async Task<ActionResult<SystemConfigResponseDto>> GetSystemConfig()
    {
        // The returned DTO converts implicitly to ActionResult, so a handler result is sent as a
        // 200.
        return await Sender.Send(new GetSystemConfigsQuery());
    }

    [HttpGet("GetConfig")]
    [ProducesResponseType(200, Type = typeof(BrokerHubReceiverDto))]
    public BrokerHubReceiverDto GetDefaultReceiverConfig()
    {
        // Builds a template without touching any store: empty location and credentials, a
        // 30-second request timeout, and buffering on with a 3 MB buffer.
        return new BrokerHubReceiverDto()
        {
            Location = string.Empty,
            ClientId = string.Empty,
            ClientSecret = string.Empty,
            RequestTimeoutSeconds = 30,
            AllowBuffering = true,
            BufferSizeInMb = 3
        };
    }

    [HttpGet("chromedebug")]
    [ProducesResponseType(200, Type = typeof(bool))]
    public async Task<bool> GetChromeDebug()
    {
        return await _sender.Send(new GetChromeDebug());
    }

    [HttpPut("chromedebug")]
    [ProducesResponseType(200, Type = typeof(string))]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> UpdateChromeDebug([FromBody] bool command)
    {
        // KeyNotFoundException must be caught before the general Exception clause, because C#
        // rejects a specific catch placed after a general one.
        try
        {
            var response = await Sender.Send(new UpdateChromeDebugCommand(command));
            return Ok(response);
        }
        catch (KeyNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (Exception ex)
        {
            return StatusCode(500, ex.Message);
        }
    }

    [HttpGet("brokerhubReceiver")]
    [ProducesResponseType(200, Type = typeof(BrokerHubReceiverDto))]
    public async Task<BrokerHubReceiverDto> GetReceiverById(int receiverId)
    {
        // receiverId has no binding attribute and the route has no placeholder for it, so as a
        // simple type it is bound from the query string.
        return await _sender.Send(new GetBrokerHubReceiver(receiverId));
    }

    [HttpGet("GetAll")]
    [ProducesResponseType(200, Type = typeof(List<BrokerHubReceiverDto>))]
    public async Task<List<BrokerHubReceiverDto>> GetAllReceivers()
    {
        return await _sender.Send(new GetAllBrokerhubReceiversRequest());
    }

    [HttpPost("CheckConnection/ById")]
    [ProducesResponseType(200, Type = typeof(BrokerhubreceiverConnectionResponse))]
    public async Task<ActionResult<BrokerhubreceiverConnectionResponse>> GetReceiverConnect(int brokerHubReceiverId)
    {
        // Checks a stored receiver chosen by id from the query string, whereas the ByData overload
        // checks connection settings sent in the body.
        return await Sender.Send(new GetBrokerHubReceiverConnectById(brokerHubReceiverId));
    }

    [HttpPost("CheckConnection/ByData")]
    [ProducesResponseType(200, Type = typeof(BrokerhubreceiverConnectionResponse))]
    public async Task<ActionResult<BrokerhubreceiverConnectionResponse>> GetReceiverConnect(GetBrokerHubReceiverConnectByData command)
    {
        // The complex parameter is bound from the body and passed on unchanged as the request.
        return await Sender.Send(command);
    }

    [HttpPost("brokerhubReceiver")]
    [ProducesResponseType(200, Type = typeof(void))]
    public async Task<IActionResult> SaveReceiverConfig([FromBody] AddBrokerHubReceiverCommand command)
    {
        try
        {
            // The handler result is discarded, and the client gets the fixed text "Success" when
            // the send completes.
            await Sender.Send(command);
            return Ok("Success");
        }
        catch (Exception e)
        {
            return StatusCode(403, e.Message);
        }
    }

    [HttpDelete("brokerhubReceiver")]
    [ProducesResponseType(200, Type = typeof(string))]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> DeleteReceiver([FromBody] int id)
    {
        try
        {
            // id arrives as a bare JSON number in the DELETE body, not in the route or query.
            var response = await Sender.Send(new DeleteBrokerHubReceiverCommand(id));
            return Ok(response);
        }
        catch (KeyNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (Exception ex)
        {
            return StatusCode(500, ex.Message);
        }
    }

    [HttpPut("brokerhubReceiver")]
    [ProducesResponseType(200, Type = typeof(string))]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> UpdateReceiver([FromBody] UpdateBrokerHubReceiverCommand command)
    {
        try
        {
            // The command is sent exactly as it was bound from the body, and a missing receiver
            // reported by KeyNotFoundException becomes a 404.
            var response = await Sender.Send(command);
            return Ok(response);
        }
        catch (KeyNotFoundException ex)
        {
            return NotFound(ex.Message);
        }
        catch (Exception ex)
        {
            return StatusCode(500, ex.Message);
        }
    }
}
