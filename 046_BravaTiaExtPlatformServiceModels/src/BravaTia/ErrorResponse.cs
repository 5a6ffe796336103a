/*
 * Error reply that adds an ErrorTypes category and message text to BaseResponse.
 */
namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    public class ErrorResponse : BaseResponse
    {
        public ErrorTypes ErrorType { get; set; }
        public string ErrorMessage { get; set; }
    }
}
