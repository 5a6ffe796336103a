/*
 * Declares one asynchronous call that sends a notification for a failed SyncJobData.
 */
using System.Threading.Tasks;
using BravaTia.Ldap.Models.Class;

namespace BravaTia.Ldap.Models.Interface
{
    public interface INotificationWorker
    {
        Task SendFailedJobNotification(SyncJobData job);
    }
}
