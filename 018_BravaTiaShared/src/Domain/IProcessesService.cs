/*
 * Lists a user's released processes as models and acts on them by process Guid: resume, show a
 * document chosen by path id, or clear a batch.
 */
using BravaTia.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Shared.Domain;

public interface IProcessesService
{
    ServiceResult<List<ReleasedProcessModel>> GetReleasedProcesses(string username);
    Task<ServiceResult<string>> ResumeProcess(string processGuid);
    Task<ServiceResult<string>> ShowDocument(string processGuid, int documentPathId);
    Task<ServiceResult<string>> ClearProcesses(List<string> processGuids);
}
