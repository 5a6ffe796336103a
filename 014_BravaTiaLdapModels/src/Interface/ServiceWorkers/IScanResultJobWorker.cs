/*
 * Declares one asynchronous operation that takes a job id and returns a bool.
 */
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IScanResultJobWorker
    {
        Task<bool> ProcessScanResultsAsync(int jobId);
    }
}
