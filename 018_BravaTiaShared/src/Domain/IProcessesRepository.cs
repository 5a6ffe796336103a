/*
 * Store of released processes held per customer: query them by predicate or by customer, add,
 * remove, and set the screenshot flag of one process.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BravaTia.Shared.DI;

namespace BravaTia.Shared.Domain;

public interface IProcessesRepository
{
    /// <summary>
    /// The predicate receives the (processGuid, customerId) key and the process.
    /// </summary>
    List<IReleasedProcess> GetReleasedProcesses(Func<(string processGuid, string customerId), IReleasedProcess, bool> predicate);
    public List<IReleasedProcess> GetReleasedProcesses(string customerId);
    Task AddReleasedProcess(IReleasedProcess entry, string customerId);
    Task RemoveReleasedProcess(string processGuid, string customerId);
    void UpdateTheHasScreenshotProperty(string processGuid, string customerId, bool hasScreenshot);
}
