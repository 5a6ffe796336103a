/*
 * Serves plugin catalogue lookups and the local storage location by sending one MediatR request
 * per action through the inherited Sender and wrapping its result in 200. None of the actions
 * catch exceptions, so failures leave the controller unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using MediatR;
using Microsoft.AspNetCore.Mvc;

using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.LocalJsonStorage;
using BravaTia.CloudBrokerAgent.Application.GenericsRequets.Queries;

namespace BravaTia.CloudBrokerAgent.WebApi.Controllers
{
    public class GenericsController : BaseController
    {
        public GenericsController(ISender sender) : base(sender){ }

        [HttpGet("plugins/details")]
        [ProducesResponseType(200, Type = typeof(IEnumerable<PluginDetailedDto>))]
        public async Task<ActionResult<IEnumerable<PluginDetailedDto>>> GetPluginIdsEnum()
        {
            // The whole plugin details list from the query is returned.
            var response = await Sender.Send(new GetPluginsDetailsEnumQuery());
            return Ok(response);
        }

        [HttpGet("plugins/exceptalreadypresent")]
        [ProducesResponseType(200, Type = typeof(IEnumerable<PluginDetailedDto>))]
        public async Task<ActionResult<IEnumerable<PluginDetailedDto>>> GetPluginIdsEnumExceptAlreadyPresent()
        {
            // This action differs from the one above only in which query it sends; that query
            // decides which plugins are left out.
            var response = await Sender.Send(new GetPluginsDetailsEnumExceptAlreadyPresentQuery());
            return Ok(response);
        }

        [HttpGet("LocalStoragePath/details")]
        [ProducesResponseType(200, Type = typeof(IEnumerable<string>))]
        public async Task<ActionResult<IEnumerable<string>>> GetPluginLocalStoragePath()
        {
            // A request from the ConfigRequests command namespace is sent here for a GET, and its
            // result is returned as strings.
            var response = await Sender.Send(new GetLocalStorageFileLocationCommand());
            return Ok(response);
        }
    }
}
