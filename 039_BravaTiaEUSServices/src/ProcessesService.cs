/*
 * Serves released-process actions for the caller's customer: listing a user's processes, resuming
 * one, opening a document location and clearing recently closed entries. Every lookup calls the
 * repository with a predicate over a key tuple (Item1 compared with the process guid, Item2 with
 * the customer id). The customer id always comes from the authentication provider, never from the
 * arguments, so each query is limited to the current customer. Resume and show-document requests
 * go to the agents hub only after the lookup has found a process. Exceptions become a failed
 * ServiceResult with status 500. ResumeProcess and ShowDocument return 404 when the lookup finds
 * nothing.
 */
using System.Net;
using BravaTia.Shared;
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using  BravaTia.Shared.Models;
using BravaTia.Shared.Domain;

namespace BravaTia.EUS.Services;

public class ProcessesService : IProcessesService
{
    /// <summary>
    /// Supplies the customer id that scopes every repository query in this class.
    /// </summary>
    private readonly IAuthenticationProvider _authenticationProvider;
    private IProcessesRepository ProcessesRepository { get; }
    private ILogger Logger { get; }
    private IAgentsHubMethods AgentsHubMethods { get; }

    public ProcessesService(IProcessesRepository processesRepository, ILogger logger, IAgentsHubMethods hubMethods, IAuthenticationProvider authenticationProvider)
    {
        ProcessesRepository = processesRepository;
        Logger = logger;
        AgentsHubMethods = hubMethods;
        _authenticationProvider = authenticationProvider;
    }

    /// <summary>
    /// Returns the current customer's released processes whose agent user name equals username,
    /// ignoring case. No match gives an empty list with 200, not a failure.
    /// </summary>
    public ServiceResult<List<ReleasedProcessModel>> GetReleasedProcesses(string username)
    {
        var customerId = _authenticationProvider.CustomerId;
        try
        {
            Logger.Info(FunctionalPart.AgentsBL,$"GetReleasedProcesses: Getting released processes for user {username} for customer {customerId}");
            
            var result = ProcessesRepository.GetReleasedProcesses(
                (key, rp) => key.Item2 == customerId //customer Id
                             && rp.AgentInfo.UserName.Equals(username, StringComparison.InvariantCultureIgnoreCase)) // Agent that belongs to the user
                .Select(p =>p.ToReleasedProcessModel());
            // ToList runs the deferred Select here inside the try, so an error while mapping to
            // the model is caught below.
            return ServiceResult<List<ReleasedProcessModel>>.Create().SuccessResult(result.ToList(), HttpStatusCode.OK);
        }
        catch (Exception ex)
        {
            Logger.Info(FunctionalPart.AgentsBL, 
                $"GetReleasedProcesses: Failed to get released processes for user {username} for customer {customerId}. \n Error: {ex.Message}");
            // The raw exception message is returned to the caller with 500.
            return ServiceResult<List<ReleasedProcessModel>>.Create().FailResult(ex.Message, HttpStatusCode.InternalServerError);
        }
    }

    public async Task<ServiceResult<string>> ResumeProcess(string processGuid)
    {
        // Declared outside the try so the catch block can log the process name, id and agent host
        // and user when the failure happens after the lookup.
        IReleasedProcess? foundProcess = null;
        var customerId = _authenticationProvider.CustomerId;
        try
        {
            foundProcess = ProcessesRepository.GetReleasedProcesses(
                    (key, rp) => key.Item1 == processGuid && key.Item2 == customerId) //customer Id && processGuid
                .FirstOrDefault(); // It should be only one process with this guid
            
            if (foundProcess is null)
            {
                Logger.Error(FunctionalPart.AgentsBL, $"Failed to resume process {processGuid} for customer {customerId}. Not found.");
                return ServiceResult<string>.Create().FailResult("Process not found", HttpStatusCode.NotFound);
            }
            
            // An exception from the hub call reaches the catch with foundProcess already set, so
            // the detailed log message is used.
            await AgentsHubMethods.ResumeProcess(foundProcess);
            return ServiceResult<string>.Create().SuccessResult("", HttpStatusCode.OK);
        }
        catch (Exception ex)
        {
            var logMessage = foundProcess is not null
                ? $"Failed to resume process {processGuid} for customer {customerId}. \n Details: {foundProcess.ProcessName} [{foundProcess.ProcessId}]; {foundProcess.AgentInfo.HostName}-{foundProcess.AgentInfo.UserName}"
                : $"Failed to resume process {processGuid} for customer {customerId}";
            Logger.Error(ex, FunctionalPart.AgentsBL,logMessage);

            return ServiceResult<string>.Create().FailResult("Failed to resume process: " + ex.Message, HttpStatusCode.InternalServerError);
        }
    }
    
    /// <summary>
    /// Asks the agent to open a document location. DocumentPath may hold several paths joined by ",
    /// ". documentPathId is a zero-based index that picks one of them and is ignored when there is
    /// only one path. Success returns 204 with null data.
    /// </summary>
    public async Task<ServiceResult<string>> ShowDocument(string processGuid, int documentPathId)
    {
        IReleasedProcess? foundProcess = null;
        var customerId = _authenticationProvider.CustomerId;
        try
        {
            foundProcess = ProcessesRepository.GetReleasedProcesses(
                    (key, rp) => key.Item1 == processGuid && key.Item2 == customerId) //customer Id && processGuid
                .FirstOrDefault(); // It should be only one process with this guid

            if (foundProcess is null)
            {
                Logger.Error(FunctionalPart.AgentsBL, $"Failed to open document location. Released process not found: {processGuid} for customer {customerId}");
                return ServiceResult<string>.Create().FailResult("Released process not found", HttpStatusCode.NotFound);
            }
                  
            // Splits on the exact two-character separator: "a.docx, b.docx" gives two entries,
            // while "a.docx,b.docx" stays one path. With StringSplitOptions.None an empty
            // DocumentPath still yields one element and takes the single-path branch.
            string[] documentPaths = foundProcess.DocumentPath.Split(new[] { ", " }, StringSplitOptions.None); // split multiple paths
            if (documentPaths.Length == 1) // if the document path only contains a single path
            {
                // The found process is sent unchanged, so the agent receives the whole
                // DocumentPath string.
                await AgentsHubMethods.ShowDocument(foundProcess);
                return ServiceResult<string>.Create().SuccessResult(null, HttpStatusCode.NoContent); 
            }
            //If the document path contains multiple paths, split it and send the relevant path only              
            if (documentPaths.Length > 1 && documentPathId >= 0 && documentPathId < documentPaths.Length)
            {                                
                //Agent ShowDocument uses only DocumentPath and DocumentProcess, all other properties are unnecessary
                var processContainingDocPath = new ReleasedProcess(foundProcess.ReleaseType, foundProcess.ProcessId, foundProcess.ProcessName
                    , foundProcess.ReleaseDateTime, documentPaths[documentPathId], foundProcess.ProcessPath, foundProcess.Vendor, foundProcess.AgentInfo, foundProcess.IsResumable, foundProcess.ProcessGuid, foundProcess.HasScreenshot);
                             
                // The agent gets a new ReleasedProcess that differs only in DocumentPath;
                // foundProcess itself is not modified.
                await AgentsHubMethods.ShowDocument(processContainingDocPath);                            
                return ServiceResult<string>.Create().SuccessResult(null, HttpStatusCode.NoContent);
            }
            // Split always returns at least one element, so this point is reached only with
            // several paths and an index outside 0..Length-1.
            Logger.Error(FunctionalPart.AgentsBL,$"Failed to open document location. No document paths were found for process {processGuid} or an invalid document path identifier (index) was sent");
            return ServiceResult<string>.Create().FailResult($"No document paths were found for process {processGuid} or an invalid document path identifier (index) was sent", HttpStatusCode.BadRequest);
        }
        catch (Exception ex)
        {
            var logMessage = foundProcess is not null
                ? $"Failed to open document location of {processGuid} for customer {customerId}. \n Details: {foundProcess.ProcessName} [{foundProcess.ProcessId}]; {foundProcess.DocumentPath}; {foundProcess.AgentInfo?.HostName}-{foundProcess.AgentInfo?.UserName}"
                : $"Failed to open document location of {processGuid} for customer {customerId}.";
            Logger.Error(ex, FunctionalPart.AgentsBL, logMessage);

            return ServiceResult<string>.Create().FailResult("Failed to open document location: " + ex.Message, HttpStatusCode.InternalServerError);
        }
    }
    
    /// <summary>
    /// Removes each listed guid in order, one awaited call at a time. The predicate excludes
    /// entries whose ReleaseType is Release, so those are never removed. Such entries and unknown
    /// guids are only logged and still give 200. If a removal throws partway through, earlier
    /// removals stay done and the call returns 500.
    /// </summary>
    public async Task<ServiceResult<string>> ClearProcesses(List<string> processGuids)
    {
        // Joined once for the log lines and the failure message. An empty list gives an empty
        // string, the loop does nothing and the result is 200.
        var guids = string.Join(", ", processGuids);

        var customerId = _authenticationProvider.CustomerId;

        Logger.Info(FunctionalPart.AgentsBL, $"Removing from Recently Closed processes: {guids} for customer: {customerId}");
        try
        {
            foreach (var procGuid in processGuids)
            {
                var procToClear = ProcessesRepository.GetReleasedProcesses(
                        (key, rp) => key.Item1 == procGuid && key.Item2 == customerId //customer Id && processGuid
                                     && rp.ReleaseType != ReleaseType.Release) // Don't affect released processes
                    .FirstOrDefault(); // It should be at most one process with this guid
                if (procToClear is not null)
                {
                    await ProcessesRepository.RemoveReleasedProcess(procToClear.ProcessGuid, customerId);
                }
                else
                {
                    Logger.Error(FunctionalPart.AgentsBL, $"Failed to remove process {procGuid} for customer {customerId}");
                }
            }

            return ServiceResult<string>.Create().SuccessResult("", HttpStatusCode.OK);

        }
        catch (Exception ex)
        {
            Logger.Error(ex, FunctionalPart.AgentsBL,$"Failed to remove processes {guids} for customer {customerId}");
            return ServiceResult<string>.Create().FailResult("Failed to remove processes " + guids + ": " + ex.Message, HttpStatusCode.InternalServerError);
        }
    }
}
