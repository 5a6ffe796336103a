/*
 * Authentication reply that carries the session identifier as a string.
 */
namespace BravaTia.ExtPlatformService.Models.BravaTia
{
    public class SessionAuthenticationResponse : BaseResponse
    {
        public string SessionId { get; set; }
    }
}
