/*
 * Declares a single parameterless asynchronous operation with no result value.
 */
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IActiveUsersRefresh
    {
        Task ProcessRefreshAsync();
    }
}
