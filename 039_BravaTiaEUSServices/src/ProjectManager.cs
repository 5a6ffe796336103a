/*
 * Handles project operations by combining server communicator calls with the agents hub, which
 * reports and sets each user's active project. Creating a project runs in order: resolve the user
 * id, create the project, then assign the user to it. Usage totals are built by grouping
 * consecutive entries with the same project name and summing their intervals. GetProjects,
 * GetSettings and SetActiveProject turn exceptions into 500 results. CreateProject and
 * GetAllProjectsUsageForUserAsync have no catch, so exceptions from their calls propagate.
 */
using System.Net;

using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Domain;
using BravaTia.Shared.Enums;
using BravaTia.Shared.Models;
using BravaTia.Shared.Models.Server.Requests;

namespace BravaTia.EUS.Services
{
    public class ProjectManager : IProjectManager
    {
        private ILogger Logger { get; }
        private IServerCommunicator ServerCommunicator { get; }
        private IAgentsHubMethods AgentsHubMethods { get; }
        private IUserService UserService { get; }

        public ProjectManager(IAgentsHubMethods hubMethods, IServerCommunicator serverCommunicator,ILogger logger, IUserService userService)
        {
            Logger = logger;
            UserService = userService;
            AgentsHubMethods = hubMethods;
            ServerCommunicator = serverCommunicator;
        }

        /// <summary>
        /// Returns the server's project list with ActiveProjectId replaced by the hub's value for
        /// username. An exception from either call, the hub included, becomes a 500 carrying only
        /// the exception message.
        /// </summary>
        public async Task<ServiceResult<ProjectsResponse>> GetProjects(string username)
        {
            try
            {
                var getProjectsCommunicatorRes = await ServerCommunicator.GetProjects(username);
                if (!getProjectsCommunicatorRes.Success)
                {
                    return ServiceResult<ProjectsResponse>.Create()
                        .FailResult("Failed to get user projects: " + getProjectsCommunicatorRes.ErrorsToString(),
                            HttpStatusCode.InternalServerError);
                }
                var activeProject = await AgentsHubMethods.GetActiveProject(username);
                // Writes into the server response in place, so the returned result is the same
                // instance now holding the hub's active project id.
                getProjectsCommunicatorRes.Data.ActiveProjectId = activeProject.ActiveProjectId;
                Logger.Info(FunctionalPart.AgentsHub, "Found active ProjectId for the specified username", username, activeProject.ActiveProjectId);
       
                return getProjectsCommunicatorRes;
            }
            catch (Exception ex)
            {
                return ServiceResult<ProjectsResponse>.Create()
                    .FailResult(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        public async Task<ServiceResult<ProjectsSettings>> GetSettings()
        {
            try
            {
                var settingsResponse = await ServerCommunicator.GetProjectSettings();
                if (!settingsResponse.Success)
                {
                    return ServiceResult<ProjectsSettings>.Create()
                        .FailResult("Failed to get projects settings from Server: " + settingsResponse.ErrorsToString(),
                            HttpStatusCode.InternalServerError);
                }
                // Only the ProjectsSettings part of the server response is passed on.
                return ServiceResult<ProjectsSettings>.Create()
                    .SuccessResult(settingsResponse.Data.ProjectsSettings, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return ServiceResult<ProjectsSettings>.Create()
                    .FailResult(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Success means only that the hub call returned without throwing. Any exception is logged
        /// with the user name and returned as 500.
        /// </summary>
        public async Task<ServiceResult<string>> SetActiveProject(int projectId, string userName)
        {
            try
            {
                await AgentsHubMethods.SetActiveProject(projectId, userName);

                return ServiceResult<string>.Create()
                    .SuccessResult(string.Empty, HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, FunctionalPart.ProjectsBL, "Failed to SetActiveProject", userName);
                return ServiceResult<string>.Create()
                    .FailResult(ex.Message, HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns 403 for an unknown user and 409 when the server error text mentions a conflict.
        /// Other failures return 500. If assignment fails, the project has already been created and
        /// nothing here removes it.
        /// </summary>
        public async Task<ServiceResult<int>> CreateProject(string projectName, string userName)
        {
            var getUserIdCommunicatorRes = await UserService.GetUserId(userName);
            // The pattern matches null, so a missing user id takes this branch. Otherwise the
            // non-null value is bound to userId.
            if (getUserIdCommunicatorRes is not { } userId)
            {
                Logger.Error(FunctionalPart.ProjectsBL, "Unknown user attempted to define a new project", userName, projectName);
                return ServiceResult<int>.Create().FailResult($"Unknown username {userName}.", HttpStatusCode.Forbidden);
            }
        
            var createProjectCommunicatorRes = await ServerCommunicator.CreateNewProject(projectName);
            if (!createProjectCommunicatorRes.Success)
            {
                // A conflict is detected by substring in the joined error text, not by status
                // code. Any error text containing "Conflict" maps to 409.
                if (createProjectCommunicatorRes.ErrorsToString().Contains("Conflict"))
                {
                    return ServiceResult<int>.Create().FailResult("Project name is already in use. Please try a different name",HttpStatusCode.Conflict);
                }
                return
                    ServiceResult<int>.Create().FailResult("Failed to add new project " + projectName + ": " + createProjectCommunicatorRes.ErrorsToString(),
                        HttpStatusCode.InternalServerError);
            }
            var newProjectId = createProjectCommunicatorRes.Data?.Data;
            
            // The id is read through two Data levels. If it is null, .Value throws
            // InvalidOperationException, which this method does not catch.
            var assignProjectCommunicatorRes = await ServerCommunicator.AssignProject(userId, newProjectId!.Value);
            if (!assignProjectCommunicatorRes.Success)
            {
                Logger.Warning(FunctionalPart.ServerCommunicator, "Failed to assign user " + userName + " to new Project",projectName, newProjectId);
                return
                    ServiceResult<int>.Create().FailResult("Failed to assign user to project: " + assignProjectCommunicatorRes.ErrorsToString(),
                        HttpStatusCode.InternalServerError);
            }
            Logger.Debug(FunctionalPart.ServerCommunicator, "AssigneeRespose", assignProjectCommunicatorRes.Data?.ProjectId);
            return ServiceResult<int>.Create().SuccessResult(newProjectId.Value, HttpStatusCode.OK);
        }

        /// <summary>
        /// Unlike the other methods here, a failed server call keeps the server's own HttpStatus
        /// instead of a fixed 500.
        /// </summary>
        public async Task<ServiceResult<List<ProjectUsage>>> GetAllProjectsUsageForUserAsync(string username, TimeFrame timeFrame)
        {   
            var userId = await UserService.GetUserId(username);
            if(userId is null)
            {
                Logger.Error(FunctionalPart.ProjectsBL, $"Cannot find {username} user for GetAllProjectsUsageForUserAsync");
                return ServiceResult<List<ProjectUsage>>.Create().FailResult($"Unknown username {username}.", HttpStatusCode.Forbidden);
            }
            var projectsUsageResult = await ServerCommunicator.GetAllProjectsUsageForUser(
                new ProjectUsageForUserRequest{UserId = userId.Value, TimeFrame = timeFrame });
            
            if (!projectsUsageResult.Success)
            {
                Logger.Warning(FunctionalPart.ServerCommunicator, $"Failed to get project usage for user {username} for last {Enum.GetName(typeof(TimeFrame), timeFrame)}");
                return ServiceResult<List<ProjectUsage>>.Create().FailResult("Failed to get project usage: " + projectsUsageResult.ErrorsToString(), projectsUsageResult.HttpStatus);
            }
            
            Logger.Debug(FunctionalPart.ServerCommunicator, "GetAllProjectsUsageForUser response", projectsUsageResult.Data.Usage);

            // Entries with StartDateUTC not before EndDateUTC are dropped. Entries with no end are
            // kept, so the fallback below is
            // reached.
            var projectsUsageForUser = projectsUsageResult.Data.Usage.Where(u => u.EndDateUTC == null || u.StartDateUTC < u.EndDateUTC).GroupConsecutive((prev, current) => prev.ProjectName == current.ProjectName)    
                .Select(group => group.Distinct(usage => usage.StartDateUTC))                                                                         
                .Select(group => group.Aggregate(new ProjectUsage(), (acc, curr) => 
                { 
                    // Each entry adds End minus Start, and an entry with no end is measured up to
                    // now in UTC. Example: 09:00–10:30 plus 11:00–open at 12:00 gives 2h30. The
                    // seed is a new ProjectUsage for each group, so totals never carry over
                    // between groups.
                    var timeDiff = (curr.EndDateUTC ?? DateTime.UtcNow).Subtract(curr.StartDateUTC); 
                    _ = acc.Usage; //Resharper complains 
                    timeDiff = acc.Usage.Add(timeDiff);
                    // Overwritten on every step, so the accumulator keeps the name of the group's
                    // last entry.
                    acc.ProjectName = curr.ProjectName; 
                    acc.Usage = timeDiff;
                    return acc; 
                })).ToList();

            return ServiceResult<List<ProjectUsage>>.Create().SuccessResult(projectsUsageForUser, HttpStatusCode.OK);

        }

    }
}
