/*
 * Runs a sync cycle that ends by launching an external ETL command file. An API request is first
 * checked against the running ETL process and then handed to the scheduled jobs worker to trigger.
 * ProcessSyncJob fetches ServiceNow integration details from the server when none were passed,
 * rewrites the Kettle properties file with those details, and starts the ETL command. The
 * connection details and the _allowRunEtl flag are instance state shared across these steps. Any
 * failure becomes an error response, which is sent as an alert.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Common.JalderenApi;
using BravaTia.ExtPlatformService.Exceptions;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.BravaTia;
using BravaTia.ExtPlatformService.Models.Response;

namespace BravaTia.ExtPlatformService.Workers;

public class SyncWorker : BaseWorker, ISyncWorker
{
    private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
    private readonly IBravaTiaServerMessenger _messenger;
    private readonly IScheduledJobsWorker _jobsWorker;
    private readonly IProcessManager _processManager;
    private readonly KettleProcessor _kettleProcessor;
    /// <summary>
    /// Set by ProcessSyncJob or replaced by a server reply, then read by UpdateKettlePropertiesFile
    /// and ProcessSync, so it carries state between calls on the same instance.
    /// </summary>
    private BravaTiaServerConnectionDetails _connectionDetails;
    /// <summary>
    /// Starts true and is only ever set to false, on an error reply from the server; once false,
    /// every later RunEtlProcess call on this instance throws.
    /// </summary>
    private bool _allowRunEtl = true;

    /// <summary>
    /// Evaluated live on each access by process name and command line, so two reads in one method
    /// can give different answers.
    /// </summary>
    private bool IsProcessRunning =>
        _processManager.IsProcessRunning(
            _writableConfig.Value.EtlProcessName,
            _writableConfig.Value.EtlProcessCommandLine);
    
    public SyncWorker(
        IWritableOptions<ExtPlatformServiceConfig> writableConfig, 
        IBravaTiaServerMessenger messenger, 
        IScheduledJobsWorker jobsWorker,
        IProcessManager processManager, 
        KettleProcessor kettleProcessor)
    {
        _writableConfig = writableConfig;
        _messenger = messenger;
        _jobsWorker = jobsWorker;
        _processManager = processManager;
        _kettleProcessor = kettleProcessor;
    }

    public EtlStatusResponse GetIsEtlRunning()
    {
        return new EtlStatusResponse{ IsRunning = IsProcessRunning};
    }
    
    public BaseApiResponse HandleSyncNowApiRequest(BravaTiaServerConnectionDetails connectionDetails)
    {
        var apiResponse = new BaseApiResponse();
        try
        {
            Serilog.Log.ForContext<SyncWorker>().Information($"Received SyncNow Request. connectionDetails={connectionDetails}");
            // When the ETL is already running, the caller gets an immediate error response
            // carrying its own SyncId, and no trigger is queued.
            if (IsProcessRunning)
            {
                Serilog.Log.ForContext<SyncWorker>().Information("Process already running. Skipping sync");
                return new BaseApiResponse
                {
                    ErrorCode = Models.Enum.ResponseError.ProcessAlreadyRunning,
                    HasError = true,
                    ErrorMessage = "BravaTia skipped a scheduled sync since the previous sync cycle was still in process",
                    SyncId = connectionDetails.SyncId
                };
            }
            // The trigger is fire-and-forget: the empty success response returns at once, and
            // failures inside TriggerSyncJob never reach it.
            Task.Factory.StartNew(() => _jobsWorker.TriggerSyncJob(connectionDetails));
        }
        catch (Exception e)
        {
            // Only exceptions thrown before the trigger is handed off end up here.
            WriteErrorResponse<SyncWorker>(apiResponse, e, "Error running ETL", Models.Enum.ResponseError.ApplicationError);
        }
        return apiResponse;
    }

    public async Task ProcessSyncJob(BravaTiaServerConnectionDetails connectionDetails = null)
    {
        // Stored first because ProcessSync uses it to decide whether to ask the server for
        // details; null means fetch.
        _connectionDetails = connectionDetails;
        BaseApiResponse response = await ProcessSync();
        // Only an error response triggers an alert; a successful run sends nothing.
        if (response.HasError)
        {
            await _messenger.SendAlertToJalderen(response);
        }
    }

    public async Task ProcessServiceNowIntegrationAsync(bool runEtl)
    {
        try
        {
            Serilog.Log.ForContext<SyncWorker>().Information("Sync is about to start. Sending GetServiceNowIntegrationDetails to BravaTia Server");
            var request = BravaTiaMessageHelper.BuildGetServiceNowIntegrationDetailsMessage(runEtl);
            var jalderenResponse = await _messenger.SendMessage(request);
            // Throws on an error reply or an unrecognised reply type; otherwise stores the
            // received details in _connectionDetails.
            ProcessBravaTiaResponse(jalderenResponse);
            // Unreachable for an ErrorResponse, because ProcessBravaTiaResponse has already thrown
            // for it.
            if (jalderenResponse is ErrorResponse)
            {
                Serilog.Log.ForContext<SyncWorker>().Warning("Failed to retrieve ServiceNow destination data from BravaTia Server. Using saved ServiceNow configuration");
            }
            else
            {
                Serilog.Log.ForContext<SyncWorker>().Information("ServiceNow destination data was successfully retrieved from BravaTia Server");
            }
        }
        catch (Exception e)
        {
            Serilog.Log.ForContext<SyncWorker>().Error(e, "Failed to retrieve ServiceNow destination data from BravaTia Server");
            Serilog.Log.ForContext<SyncWorker>().Error(e, "ProcessGetServiceNowIntegrationDetails Error");
            // Rethrown after logging so ProcessSync can turn it into an error response.
            throw;
        }
    }

    public async Task UpdateKettlePropertiesFile()
    {
        var fileLocation = _writableConfig.Value.KettlePropertiesFile; 
        // A missing properties file stops the sync before anything is read or written.
        if (!File.Exists(fileLocation))
        {
            Serilog.Log.ForContext<SyncWorker>().Error("Kettle.Properties file: [" +
                                                       _writableConfig.Value.KettlePropertiesFile +
                                                       "] does not exist.Failing");
            throw new Exception("Kettle.Properties file: [" + _writableConfig.Value.KettlePropertiesFile +
                                "] does not exist.Failing");
        }
        try
        {
            Serilog.Log.ForContext<SyncWorker>()
                .Information("Updating Kettle.Properties file: [" + fileLocation + "] with DB information");
            var fileLines = await File.ReadAllLinesAsync(fileLocation);
            // The whole file is transformed by the Kettle processor using the current connection
            // details, then written back over the original.
            fileLines = _kettleProcessor.ProcessKettleFileLines(_connectionDetails, fileLines).ToArray();
            await File.WriteAllLinesAsync(fileLocation, fileLines);
        }
        catch (Exception e)
        {
            Serilog.Log.ForContext<SyncWorker>().Error(e, "Error UpdateKettlePropertiesFile");
            throw;
        }
    }
    
    private async Task<BaseApiResponse> ProcessSync()
    {
        var apiResponse = new BaseApiResponse();
        try
        {
            if (_connectionDetails == null)
            {
                // With no details supplied they are fetched from the server, and any failure there
                // throws and skips the remaining steps.
                await ProcessServiceNowIntegrationAsync(runEtl: true);
            }
            // Checked again because the process may have started after the API-level check; SyncId
            // falls back to 0 when there are no details.
            if (IsProcessRunning)
            {
                return new BaseApiResponse
                {
                    ErrorCode = Models.Enum.ResponseError.ProcessAlreadyRunning,
                    HasError = true,
                    ErrorMessage = "BravaTia skipped a scheduled sync since the previous sync cycle was still in process",
                    SyncId = _connectionDetails?.SyncId ?? 0
                };
            }
            // The properties file is rewritten with the connection details before the ETL command
            // is started.
            await UpdateKettlePropertiesFile();
            apiResponse.SyncId = _connectionDetails.SyncId;
            RunEtlProcess();
        }
        catch (Exception e)
        {
            // Any failure above, including the server fetch, becomes an ApplicationError response,
            // which ProcessSyncJob then sends as an alert.
            WriteErrorResponse<SyncWorker>(apiResponse, e, "Error running ETL", Models.Enum.ResponseError.ApplicationError);
            Serilog.Log.ForContext<SyncWorker>().Error("Failed to access BravaTia ServiceNow ETL");
        }
        return apiResponse;
    }
    
    private void RunEtlProcess()
    {
        if ( _allowRunEtl)
        {
            var etlFilePath = _writableConfig.Value.EtlCommandFilePath;
            if (!File.Exists(etlFilePath))
            {
                Serilog.Log.ForContext<SyncWorker>().Error("ETL command file: [" + etlFilePath + "] does not exist. Aborting");
                throw new Exception("ETL command not found");
            }
            Serilog.Log.ForContext<SyncWorker>().Information("Triggering ETL command: [" + etlFilePath + "]");
            // The command file is run with an empty argument string.
            _processManager.RunCmd(etlFilePath, String.Empty);            
            Serilog.Log.ForContext<SyncWorker>().Information("BravaTia ServiceNow ETL was connected successfully");
        }
        else
        {
            throw new Exception("No connection to BravaTia and no one-time grace to run ETL");
        }
    }

    private void ProcessBravaTiaResponse(BaseResponse jalderenResponse)
    {
        if (jalderenResponse is ErrorResponse errorResponse)
        {
            // Any error reply blocks ETL for this instance; only an authentication error also
            // clears AllowRunEtlInDisconnectedMode in the stored config.
            _allowRunEtl = false;
            if (errorResponse.ErrorType == ErrorTypes.AuthenticationError)
            {
                _writableConfig.Update(opt =>
                {
                    opt.AllowRunEtlInDisconnectedMode = false;
                });
            }
            Serilog.Log.ForContext<SyncWorker>().Error($"Error SendMessage to BravaTia. ErrorType={errorResponse.ErrorType}, ErrorMessage={errorResponse.ErrorMessage}");
            throw new BravaTiaConnectionException("Error sending message to BravaTia Server");
        }

        if (jalderenResponse is BravaTiaServerConnectionDetails bravaTiaServerConnectionDetails)
        {
            // A Firebird DbType is rejected with its own exception before the details are stored.
            if (bravaTiaServerConnectionDetails.DbType == "Firebird")
            {
                Serilog.Log.ForContext<SyncWorker>().Error("BravaTia Server uses Firebird DB which is not supported by this service. Failing");
                throw new FirebirdException();
            }
            _connectionDetails = bravaTiaServerConnectionDetails;
        }
        else
        {
            // A reply that is neither an error nor connection details is treated as unparseable.
            throw new Exception("Error parsing ServiceNowIntegrationDetails message");
        }
        
        // Reached only after valid connection details are stored, and re-enables disconnected-mode
        // ETL in config.
        _writableConfig.Update(opt =>
        {
            opt.AllowRunEtlInDisconnectedMode = true;
        });
    }
}
