/*
 * Exposes MediatR-backed endpoints that list buffered messages, either as entities or with byte
 * data, and that clear them all or only those for one receiver. Each action forwards a request
 * with no parameters or with an id and returns the handler's result directly.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.Buffering;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Queries;
using BravaTia.CloudBrokerAgent.Domain.Entities;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers;

public class BufferController: BaseController
{
    private readonly ISender _sender;
    public BufferController(ISender sender) : base(sender)
    {
        _sender = sender;
    }

    [HttpGet("GetAll")]
    [ProducesResponseType(200, Type = typeof(List<BufferMessage>))]
    public async Task<List<BufferMessage>> GetAll()
    {
        return await _sender.Send(new GetBufferDataQuery());
    }
    
    [HttpGet("GetAll/inBytes")]
    public async Task<List<BufferDataWithBytes>> GetinBytes()
    {
        return await _sender.Send(new GetBufferDataQueryInBytes());
    }
    
    [HttpDelete("ClearAll")]
    public async Task<string> ClearAll()
    {
        return await _sender.Send(new ClearAllBufferMessages());
    }
    
    [HttpDelete("ClearByReceiverId")]
    public async Task<string> ClearByReceiverId([FromBody] int receiverId)
    {
        // receiverId is read from the request body as a bare JSON number, and the handler's string
        // reply becomes the response.
        return await _sender.Send(new ClearBufferMessagesByReceiverIdCommand(receiverId));
    }
}
