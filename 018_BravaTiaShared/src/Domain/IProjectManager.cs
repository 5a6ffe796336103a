/*
 * Project operations for a user: set the active project, list projects, read settings, create a
 * project (returning an int), and report usage across a TimeFrame.
 */
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BravaTia.Shared.Domain;

public interface IProjectManager
{
    Task<ServiceResult<string>> SetActiveProject(int projectId, string username);
    Task<ServiceResult<ProjectsResponse>> GetProjects(string username);
    Task<ServiceResult<ProjectsSettings>> GetSettings();
    Task<ServiceResult<int>> CreateProject(string projectName, string username);
    Task<ServiceResult<List<ProjectUsage>>> GetAllProjectsUsageForUserAsync(string username, TimeFrame timeFrame);
}
