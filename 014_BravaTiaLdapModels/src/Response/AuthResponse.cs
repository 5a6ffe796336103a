/*
 * BaseResponse that adds an authentication Token string.
 */
namespace BravaTia.Ldap.Models.Response
{
    public class AuthResponse : BaseResponse
    {
        public string Token { get; set; }
    }
}
