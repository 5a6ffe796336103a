/*
 * Declares one parameterless asynchronous version check with no result.
 */
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IVersionWorker
    {
        Task CheckLdapServiceVersion();
    }
}
