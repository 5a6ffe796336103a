/*
 * Declares two asynchronous saves of a SaveScanResultRequest, both yielding a SyncStructureResult.
 * One takes a product-activation flag and the other a single entity id.
 */
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Request;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Models.Interface.ServiceWorkers
{
    public interface IScanResultProcessor
    {
        Task<SyncStructureResult> SaveStructureAsync(SaveScanResultRequest scanResult, bool odsCloudProductActivated);

        Task<SyncStructureResult> SaveStructureAnEntityAsync(SaveScanResultRequest scanResult, int entityId);

    }
}
