/*
 * Declares job scheduling as one synchronous method and one asynchronous cloud variant.
 */
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IScheduledJobsWorker
    {
        void ScheduleJobs();
        Task ScheduleCloudJobs();
    }
}
