/*
 * BaseResponse subtype with no members; its type alone marks success.
 */
namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    public class SuccessResponse : BaseResponse
    {
    }
}
