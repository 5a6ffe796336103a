/*
 * Declares one asynchronous call that takes an AuditEvents value and an info string and returns
 * nothing.
 */
using BravaTia.Ldap.Models.Enum;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IAuditWorker
    {
        Task HandleAuditEventAsync(AuditEvents auditEvent, string additionalInfo);
    }
}
