/*
 * Declares three publish calls for changes to a released process: add, remove, and screenshot-flag
 * update. Each call is tied to a customer id.
 */
using System.Threading.Tasks;

namespace BravaTia.EUS.Orchestration.Dependencies.Redis;

public interface IRedisProcessesPublisher
{
    Task TryPublishOnAddProcess(Shared.DI.IReleasedProcess process, string customerId);

    Task TryPublishOnRemoveProcess(Shared.DI.IReleasedProcess process, string customerId);

    Task TryPublishToUpdateTheHasScreenshotProperty(Shared.DI.IReleasedProcess process, string customerId);
}
