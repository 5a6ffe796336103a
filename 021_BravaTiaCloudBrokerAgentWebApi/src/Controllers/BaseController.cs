/*
 * Gives every API controller a versioned route built from its class name, plus a shared MediatR
 * sender.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers;

[ApiController]
[Route("api/v{version:apiVersion}/[controller]")]
public class BaseController : ControllerBase
{
    protected ISender Sender { get; }

    public BaseController(ISender sender)
    {
        Sender = sender;
    }
}
