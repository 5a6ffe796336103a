/*
 * Declares one synchronous call that maps an AuthRequest to an AuthResponse.
 */
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IAuthWorker
    {
        AuthResponse GetToken(AuthRequest request);
    }
}
