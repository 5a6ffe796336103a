/*
 * Contract for an asynchronous yes-or-no check for a sync id.
 */
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Models.Interface
{
    public interface IEtlLogWorker
    {
        Task<bool> CheckDbConnectionErrorAsync(int syncId);
    }
}
