/*
 * Operations on a released process's state, with each integer value fixed explicitly.
 */
namespace BravaTia.EUS.Orchestration.Models.Redis;

public enum ProcessStateChangeOperationType
{
    TryAdd = 0,

    TryRemove = 1,

    TryToUpdateTheHasScreenshotProperty = 2
}
