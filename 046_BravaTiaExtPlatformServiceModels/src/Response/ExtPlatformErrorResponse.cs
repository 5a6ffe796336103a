/*
 * Adds no members; global:: is needed because BravaTia here would bind to the sibling
 * Models.BravaTia namespace.
 */
namespace BravaTia.ExtPlatformService.Models.Response
{
    public class ExtPlatformErrorResponse : global::BravaTia.ApiModels.Common.Response.ErrorResponse
    {
    }
}
