/*
 * Processes one stored sync job's scan result in status-driven stages. It loads the job, rebuilds
 * a binary-serialized scan result from Base64 chunks, and has the scan result processor save the
 * entity structure. It then publishes that structure to an LDAP connector, a DS connector, or the
 * Jalderen API in chunks. Per-call state lives in _jobData, _finalScanResult and _structureResult:
 * stage 1 fills them in order and stage 2 reads them, so one instance must handle one job at a
 * time. Cloud product activation and app config flags decide which stages are skipped, and jobs
 * that end ReadyForUploadDataToJalderen get a sync timestamp and are then deleted with their scan
 * data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using AutoMapper;
using BravaTia.Cloud.RestApi.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.DTOs.LdapServiceConfigs;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Request;
using BravaTia.Ldap.Models.Response;
using BravaTia.Ldap.Service.Infrastructure;

namespace BravaTia.Ldap.Service.Workers;

public class ScanResultJobWorker : BaseWorker, IScanResultJobWorker
{
    #region Private fields
    private readonly IDalScanResult _dalScanResult;
    private readonly IJalderenApiWorker _jalderenApiWorker;
    private readonly INotificationWorker _notificationWorker;
    private readonly IScanResultProcessor _scanResultProcessor;
    private readonly IDalSyncJob _dalSyncJob;
    private readonly IDalSyncDef _dalSyncDef;
    private readonly IDalEntity _dalEntity;
    private readonly LdapServiceConfigFactory _configFactory;
    private readonly IHttpApiWorker _httpApiWorker;
    private readonly ILdapServiceRequestSettings _requestSettings;
    private readonly IKafkaWorker _kafkaWorker;
    /// <summary>
    /// Job being processed; set by ProcessScanResultsAsync and read and changed by every private
    /// stage method, so calls on one instance must not overlap.
    /// </summary>
    private SyncJobData _jobData;
    private readonly IMapper _mapper;
    /// <summary>
    /// Output of the scan result processor in stage 1; SaveStructureResultForJob stores it as JSON
    /// on the job and stage 2 publishes it.
    /// </summary>
    private SyncStructureResult _structureResult;
    /// <summary>
    /// Deserialized scan result wrapped with the job and its sync definition; built by
    /// CreateScanResultFromBinAsync before either processor call.
    /// </summary>
    private SaveScanResultRequest _finalScanResult;
    #endregion
    
    #region Constructor
    public ScanResultJobWorker(ILogger<ScanResultJobWorker> logger, 
                                ILdapServiceAppConfig appConfig,  
                                IJalderenApiWorker jalderenApiWorker, 
                                INotificationWorker notificationWorker, 
                                IDalScanResult dalScanResult,  
                                IScanResultProcessor scanResultProcessor, 
                                IDalSyncJob dalSyncJob, 
                                IDalSyncDef dalSyncDef, 
                                IDalEntity dalEntity,
                                IHttpApiWorker httpApiWorker,
                                ILdapServiceRequestSettings requestSettings,
                                IKafkaWorker kafkaWorker,
                                LdapServiceConfigFactory configFactory,
                                IMapper mapper
                                ) : base(logger, appConfig)
    {
        _jalderenApiWorker = jalderenApiWorker;
        _notificationWorker = notificationWorker;
        _dalScanResult = dalScanResult;
        _scanResultProcessor = scanResultProcessor;
        _dalSyncJob = dalSyncJob;
        _dalSyncDef = dalSyncDef;
        _dalEntity = dalEntity;
        _configFactory = configFactory;
        _httpApiWorker = httpApiWorker;
        _requestSettings = requestSettings;
        _kafkaWorker = kafkaWorker;
        _mapper = mapper;
    }
    #endregion

    #region Process
    /// <summary>
    /// Runs whichever stages the job's status allows and returns false only when an exception
    /// escapes. A job at ReadyForProcessing can flow through stage 1, stage 2 and cleanup in one
    /// call, while a job at any other status except ReadyForUploadDataToJalderen is only logged.
    /// </summary>
    public async Task<bool> ProcessScanResultsAsync(int jobId)
    {
        try
        {
            Logger.LogDebug($"ProcessScanResultsAsync started. Job ID = {jobId}");

            _jobData = await _dalSyncJob.GetJobByIdAsync(jobId);
            // An empty job skips both stages and goes straight to cleanup, so the sync definition
            // still records a sync time.
            if (IsEmptyJob)
            {
                Logger.LogDebug($"ProcessScanResultsAsync: Job ID={jobId} is empty.");
                _jobData.Status = SyncJobStatus.ReadyForUploadDataToJalderen;
                
                await _dalSyncJob.SaveJobAsync(_jobData);
                await AssignLastSyncDate();
                await CleanAllJobResourcesAsync();
                
                return true;
            }

            Logger.LogDebug($"ProcessScanResultsAsync: job={_jobData}");
            
            // The job is saved unchanged before stage 1; stage 1 then changes _jobData.Status in
            // memory, and the next check reads that new value.
            if (_jobData.Status == SyncJobStatus.ReadyForProcessing)
            {
                await _dalSyncJob.SaveJobAsync(_jobData);
                await RunStage1Async();
            }

            // This sees the status left by stage 1 or 2, so a job that finished publishing or was
            // skipped for lack of activated products is cleaned up in this same call; a job left
            // at StructureResultPublished or Fail is not.
            if (_jobData.Status == SyncJobStatus.ReadyForUploadDataToJalderen)
            { 
                await _dalSyncJob.SaveJobAsync(_jobData);
                await AssignLastSyncDate();
                await CleanAllJobResourcesAsync();
            }
            
            Logger.LogDebug($"ProcessScanResultsAsync completed. Job={_jobData}");
        }
        catch (Exception ex)
        {
            // The job keeps whatever status was last saved to the DAL; the caller only learns of
            // the failure through the false result.
            Logger.LogError(ex, $"JalderenScanResultWorker error. Job ID = {jobId}");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stamps the job's sync definition with the current UTC time and persists it; reached only on
    /// paths that go on to cleanup.
    /// </summary>
    private async Task AssignLastSyncDate()
    {
        Logger.LogInformation($"AssignLastSyncDate started for Job={_jobData}");
        _jobData.SyncDefData.RecentSyncUtc = DateTime.UtcNow;
        await _dalSyncDef.UpdateSyncDef(_jobData.SyncDefData);
        Logger.LogInformation($"AssignLastSyncDate finished for Job={_jobData}");
    }

    /// <summary>
    /// Example: status ReadyForProcessing with TotalChunksFromAgent 0 takes the empty path, while
    /// the same status with 3 chunks runs stage 1.
    /// </summary>
    private bool IsEmptyJob => _jobData.Status == SyncJobStatus.ReadyForProcessing && _jobData.TotalChunksFromAgent == 0;

    /// <summary>
    /// Deletes the stored scan chunks and then the job record, both by job id; afterwards _jobData
    /// has no stored counterpart.
    /// </summary>
    private async Task CleanAllJobResourcesAsync()
    {
        Logger.LogDebug($"CleanAllJobResourcesAsync. job=>{_jobData}");  
        await _dalScanResult.DeleteScanResultByJobIdAsync(_jobData.JobId);
        await _dalSyncJob.DeleteJobByIdAsync(_jobData.JobId);
    }
    
    /// <summary>
    /// Stage 1: works out product activation, rebuilds the scan result, saves the structure, stores
    /// the structure result on the job, and then either stops at ReadyForUploadDataToJalderen or
    /// continues into stage 2.
    /// </summary>
    private async Task RunStage1Async()
    {
        Logger.LogInformation($"RunStage1Async started for job {_jobData.JobId}");

        // All three flags stay false when the special activation mechanism is off; the skip checks
        // below also require that mechanism, so they never block, though LDAP connector publishing
        // in stage 2 then never happens because it needs the LDAP flag.
        var cloudLdapProductActivated = false;
        var cloudDssProductActivated = false;
        var cloudOdsProductActivated = false;

        if (AppConfig.UseSpecialActivationMechanism)
        {
            var responseActivatedProducts = await _httpApiWorker.GetCloudActivatedProductsByMasterIdAsync(_requestSettings.SaaSCustomerName);
            // On a lookup error every flag stays false, so with the mechanism on the job is
            // treated as having no product activated.
            if (responseActivatedProducts.IsError)
            {
                Logger.LogError("Failed to retrieve Activated products by master id " + _requestSettings.SaaSCustomerName);
            }
            else
            {
                // A product counts as activated only if some entry has both its type and the
                // Activated status; enums are cast to int to match the response's integer fields.
                cloudLdapProductActivated = responseActivatedProducts.ActiveProducts.Any(x => x.ProductType == (int)BravaTiaProductType.LDAPConnector && x.ActivationStatus == (int)BravaTiaActivationStatus.Activated);
                cloudDssProductActivated = responseActivatedProducts.ActiveProducts.Any(x => x.ProductType == (int)BravaTiaProductType.DSSAPI && x.ActivationStatus == (int)BravaTiaActivationStatus.Activated);
                cloudOdsProductActivated = responseActivatedProducts.ActiveProducts.Any(x => x.ProductType == (int)BravaTiaProductType.BravaTiaServer && x.ActivationStatus == (int)BravaTiaActivationStatus.Activated);
            }
        }
        
        // Nothing is deserialized or saved; the new status is not saved here but is picked up by
        // the caller's ReadyForUploadDataToJalderen check, which saves it and cleans up.
        if (AppConfig.UseSpecialActivationMechanism && !cloudDssProductActivated && !cloudLdapProductActivated && !cloudOdsProductActivated)
        {
            Logger.LogInformation($"Entities and relations will not be saved for job {_jobData.JobId}, Customer {_requestSettings.SaaSCustomerName}, because no any Ds product was activated");
            _jobData.Status = SyncJobStatus.ReadyForUploadDataToJalderen;
            return;
        }
        
        // Fills _finalScanResult, which both processor calls below depend on.
        await CreateScanResultFromBinAsync();

        // A job carrying an entity id or an LDAP unique id goes to SaveStructureAnEntityAsync with
        // that id; otherwise SaveStructureAsync is told whether the server product is activated.
        if (_jobData.EntityId != 0 || !_jobData.EntityLdapUniqueId.IsNullOrEmpty())
        {
            _structureResult = await _scanResultProcessor.SaveStructureAnEntityAsync(_finalScanResult, _jobData.EntityId);
        }
        else
        {
            _structureResult = await _scanResultProcessor.SaveStructureAsync(_finalScanResult, cloudOdsProductActivated);
        }
        
        // The processed result is stored with status ScanResultProcessed before the raw chunks are
        // deleted, so scan data is removed only after its processed form is persisted.
        await SaveStructureResultForJob();
        await _dalScanResult.DeleteScanResultByJobIdAsync(_jobData.JobId);
        
        Logger.LogInformation($"RunStage1Async finished for job {_jobData.JobId}");
        
        // With the mechanism on and only the server product active, the structure is saved but
        // nothing is published.
        if (AppConfig.UseSpecialActivationMechanism && !cloudDssProductActivated && !cloudLdapProductActivated)
        {
            _jobData.Status = SyncJobStatus.ReadyForUploadDataToJalderen;
            return;
        }

        // Saved before publishing, so a failure during stage 2 leaves
        // ReadyForPublishingStructureResult stored.
        _jobData.Status = SyncJobStatus.ReadyForPublishingStructureResult;
        await _dalSyncJob.SaveJobAsync(_jobData);
        await RunStage2Async(cloudLdapProductActivated, cloudDssProductActivated);
    }
    
    /// <summary>
    /// Cloud connection check: tests the connection with the service GUID from the current config
    /// and, on error, fails the job through HandleFailedJob and returns false. It neither reloads
    /// config nor queries the approved DSS GUID.
    /// </summary>
    private async Task<bool> CheckDssForJalderenCloud(IDalSyncJob dalSyncJob, SyncJobData job, string saasCustomerName = "")
    {
        Logger.LogInformation($"CheckDssForJalderenCloud for job {job.JobId} started");
        var serverUrl = "";

        var serviceConfig = _configFactory.Config;
        var testConnectionResult = await _jalderenApiWorker.TestConnectionAsync(serverUrl, serviceConfig.LdapServiceGuid);
        
        if (testConnectionResult.HasError)
        {
            var logMessage = $"Job {job.JobId} for sync {job.SyncDefId} ({job.SyncDefData.Name}) failed on stage {job.Status} while trying connect to JALDEREN with error: {string.Join(";", testConnectionResult.ErrorMessages)}";
            Logger.LogError(logMessage);
            await HandleFailedJob(dalSyncJob, job, logMessage);
            return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// On-premises check: reloads config so current host, port and credentials are used, fails the
    /// job on a connection error or on the unauthorized marker, and otherwise returns true even
    /// when the DSS query errors, is unapproved or has another GUID, which only log warnings.
    /// </summary>
    private async Task<bool> CheckDssForJalderen(IDalSyncJob dalSyncJob, SyncJobData job, string saasCustomerName = "")
    {
        Logger.LogInformation($"CheckDssForJalderen for job {job.JobId} started");

        _configFactory.ReloadConfig();
        var serviceConfig = _configFactory.Config;
        var jalderenConfig = new JalderenConnectionServiceConfigDto
        {
            JalderenServiceHost = serviceConfig.JalderenServiceHost,
            JalderenServicePort = serviceConfig.JalderenServicePort,
            JalderenUserName = serviceConfig.JalderenUserName,
            JalderenPassword = serviceConfig.JalderenPassword
        };
        // The configured host is URL-decoded before the port and the app config test-connection
        // path are appended, giving host:port/path.
        var sourceJalderenServerUrl = WebUtility.UrlDecode(jalderenConfig.JalderenServiceHost);
        var testConnectionServerUrl =
            $"{sourceJalderenServerUrl}:{jalderenConfig.JalderenServicePort}/{AppConfig.BravaTiaApiTestConnection}";
        var testConnectionResult = await _jalderenApiWorker.TestConnectionAsync(testConnectionServerUrl, serviceConfig.LdapServiceGuid);
        
        if (testConnectionResult.HasError)
        {
            var logMessage = $"Job {job.JobId} for sync {job.SyncDefId} ({job.SyncDefData.Name}) failed on stage {job.Status} while trying connect to JALDEREN with error: {string.Join(";", testConnectionResult.ErrorMessages)}";
            Logger.LogError(logMessage);
            await HandleFailedJob(dalSyncJob, job, logMessage);
            return false;
        }

        var checkDssDate = await _jalderenApiWorker.GetCurrentApprovedDssGuidFromJalderen(jalderenConfig);
        
        // The unauthorized case arrives in the Guid field and is checked before HasError because
        // it fails the job, while other errors only warn.
        if (checkDssDate.Guid == Utils.JalderenUnauthorizedResponse)
        {
            var logMessage = $"Got Error from BravaTia server for sync {job.SyncDefId} ({job.SyncDefData.Name}) while trying to Post Request. Response status : {checkDssDate.Guid}";
            Logger.LogError(logMessage);
            await HandleFailedJob(dalSyncJob, job, logMessage);
            return false;
        }
        
        if (checkDssDate.HasError)
        {
            Logger.LogWarning($"Job {job.JobId} for sync {job.SyncDefId} was not able to check DSS in JALDEREN with result: {string.Join(";", checkDssDate.ErrorMessages)}");
        }

        // string.Equals without a comparison option is ordinal and case-sensitive, so a GUID
        // differing only in letter case also logs this warning.
        if (!checkDssDate.Approved || !string.Equals(checkDssDate.Guid, serviceConfig.LdapServiceGuid))
        {
            Logger.LogWarning($"Job {job.JobId} for sync {job.SyncDefId} got warning while checking DSS Guid and Approved flag in JALDEREN, response from JALDEREN: Guid = {checkDssDate.Guid}");
        }
        
        Logger.LogInformation($"CheckDssForJalderen for job {job.JobId} finished successfully");
        
        return true;
    }
    
    /// <summary>
    /// Marks the passed job failed with the message, records history, sends a failure notification
    /// and deletes the job record; history and notification run after status and message are set
    /// and before the record is removed.
    /// </summary>
    private async Task HandleFailedJob(IDalSyncJob dalSyncJob, SyncJobData job, string errorMessage)
    {
        job.Status = SyncJobStatus.Fail;
        job.ErrorMessage = errorMessage;
        await dalSyncJob.AddJobHistory(job);
        await _notificationWorker.SendFailedJobNotification(job);
        await dalSyncJob.DeleteJobByIdAsync(job.JobId);
    }   

    /// <summary>
    /// Joins the stored chunks into one byte array, deserializes it as a SyncScanResult through
    /// DeserializeAllowedType, and wraps it with the job and sync definition; errors are logged and
    /// rethrown, so ProcessScanResultsAsync returns false.
    /// </summary>
    private async Task CreateScanResultFromBinAsync()
    {
        try
        {
            Logger.LogInformation($"CreateScanResultFromBinAsync started. Job id ={_jobData.JobId}");
            var finalBin = await GetDbBinAsync();
            var formatter = new BinaryFormatter();
            var memoryStream = new MemoryStream(finalBin);
            var scanResult = (SyncScanResult)formatter.DeserializeAllowedType(memoryStream);
            _finalScanResult = new SaveScanResultRequest
            {
                Job = _jobData,
                Sync = _jobData.SyncDefData,  
                Result = scanResult
            };
            Logger.LogInformation($"CreateScanResultFromBinAsync finished. Job id ={_jobData.JobId}");
        }
        catch (Exception e)
        {
            Logger.LogError(e, $"Error CreateScanResultFromBinAsync.Job id ={_jobData.JobId}");
            throw;
        }
    }

    /// <summary>
    /// Starts from an empty array and combines each decoded chunk onto it with Utils.Combine in the
    /// order the DAL returns them; returns null when the DAL gives null or no chunks.
    /// </summary>
    private async Task<byte[]> GetDbBinAsync()
    {
        var dbBin = new byte[0];
        try
        {
            var chunks = await _dalScanResult.GetScanResultDataAsync(_jobData.JobId);
            if (chunks == null || chunks.Count == 0)
            {
                return null;
            }
            foreach (var chunk in chunks)
            {
                // Convert.FromBase64String throws FormatException on invalid Base64, which the
                // catch below logs and rethrows.
                var bin = Convert.FromBase64String(chunk.ScanData);
                dbBin = Utils.Combine(dbBin, bin);
            }
            return dbBin;
        }
        catch (Exception e)
        {
            Logger.LogError(e, $"Error GetDbBinAsync.Job id ={_jobData.JobId}");
            throw;
        }
    }

    private async Task SaveStructureResultForJob()
    {
        Logger.LogInformation($"SaveStructureResultForJob started for job {_jobData.JobId}");
        // Dates are written as day, full month name and year only, so time of day is not kept in
        // the stored JSON.
        var serializerSettings = new JsonSerializerSettings
        {
            DateFormatString = "d MMMM, yyyy"
        };
        // ProcessStructureResultAsync later splits this JSON string into chunks for Jalderen.
        _jobData.StructureResult = JsonConvert.SerializeObject(_structureResult, serializerSettings);
        _jobData.Status = SyncJobStatus.ScanResultProcessed;
        await _dalSyncJob.SaveJobAsync(_jobData);
        Logger.LogInformation($"SaveStructureResultForJob finished for job {_jobData.JobId}");
    }

    /// <summary>
    /// Stage 2: publishes, returns if the job was failed, otherwise deletes scan chunks and saves
    /// StructureResultPublished. With the DS connector, or with the mechanism on and DSS inactive,
    /// it then sets ReadyForUploadDataToJalderen in memory so the caller saves and cleans up.
    /// </summary>
    private async Task RunStage2Async(bool cloudLdapProductActivated, bool cloudDssProductActivated)
    {
        Logger.LogInformation($"RunStage2Async started for job {_jobData.JobId}");
        await ProcessStructureResultAsync(cloudLdapProductActivated, cloudDssProductActivated);
        // HandleFailedJob has already written history and deleted the job record, so nothing more
        // is saved.
        if (_jobData.Status == SyncJobStatus.Fail)
        {
            return;
        }
        await _dalScanResult.DeleteScanResultByJobIdAsync(_jobData.JobId);
        _jobData.Status = SyncJobStatus.StructureResultPublished;
        await _dalSyncJob.SaveJobAsync(_jobData);
        
        if (AppConfig.UseDsConnector || (AppConfig.UseSpecialActivationMechanism && !cloudDssProductActivated))
        {
            _jobData.Status = SyncJobStatus.ReadyForUploadDataToJalderen;
        }
        
        Logger.LogInformation($"RunStage2Async finished for job {_jobData.JobId}");
    }
    
    /// <summary>
    /// The LDAP connector receives the result when that product is active and the connector is
    /// enabled. After that, the result goes nowhere more if DSS is inactive under the mechanism, to
    /// the DS connector if it is enabled, or otherwise to Jalderen in chunks after a connection
    /// check.
    /// </summary>
    private async Task ProcessStructureResultAsync(bool cloudLdapProductActivated, bool cloudDssProductActivated)
    {

        Logger.LogDebug($"Scan result which should be uploaded from DSS contains: " +
                        $"New entities: {_structureResult?.NewEntities?.Count}; " +
                        $"Changed entities: {_structureResult?.ChangedEntities?.Count}; " +
                        $"Changed relations: {_structureResult?.ChangedSyncEntities?.Count}; " +
                        $"Deleted relations: {_structureResult?.DeletedSyncEntities?.Count}; " +
                        $"Entities Updated Properties: {_structureResult?.EntitiesUpdatedProperties?.Count}; ");
        
        if (cloudLdapProductActivated && AppConfig.UseLdapConnector)
        {
            await PublishScanResultToLdapConnector();
        }
        
        if (AppConfig.UseSpecialActivationMechanism && !cloudDssProductActivated)
        {
            Logger.LogDebug($"Not sending data to JALDEREN because DirectorySync is not activated for customer {_requestSettings.SaaSCustomerName}");
            return;
        }
        
        if (AppConfig.UseDsConnector)
        {
            await PublishDsScanResult();
            return;
        }
        
        // SaaS mode uses the cloud check, otherwise the on-premises check; both fail the job
        // themselves on error, so only a warning is logged here.
        var dssCheckPassed = AppConfig.SaasMode ? await CheckDssForJalderenCloud(_dalSyncJob, _jobData, "") : await CheckDssForJalderen(_dalSyncJob, _jobData, "");
        
        if (!dssCheckPassed)
        {
            Logger.LogWarning($"Failed to check DSS to JALDEREN, data will not be sent, customer {_requestSettings.SaaSCustomerName}");
            return;
        }

        // The JSON is split by the configured chunk size in characters; the count is stored on the
        // job because GetChunkType reads it.
        var chunks = Utils.SplitStringToChunks(_jobData.StructureResult, AppConfig.StructureResultToJalderenChunkSizeChars);
        var chunksArray = chunks as string[] ?? chunks.ToArray();
        _jobData.TotalChunksToJalderen = chunksArray.Length;

        var jalderenUrl = "";
        var accessToken = "";
        
        // In SaaS mode a token and the customer's server URL are fetched once and reused for every
        // chunk until a chunk is rejected.
        if (AppConfig.SaasMode)
        {
            accessToken = await _httpApiWorker.GetTokenFromSecurityService(_requestSettings.SaaSCustomerName);
            jalderenUrl = await _httpApiWorker.GetServerUrlFromCloudAsync(accessToken, AppConfig.SaasApiUrl + AppConfig.GetServerUrlFromCloudPath, _requestSettings.SaaSCustomerName);
            if (jalderenUrl.IsNullOrEmpty())
            {
                var message = $"ProcessStructureResultForJalderenAsync: Unable to get target BravaTia server url for customer {_requestSettings.SaaSCustomerName}. Request will not be proceed";
                Logger.LogError(message);
                throw new Exception(message);
            }
            jalderenUrl = jalderenUrl + "/" + AppConfig.BravaTiaApiSaveStructureResult;
        }
        
        // Chunks are sent one at a time in order, numbered from 1; any error response throws and
        // the remaining chunks are not sent.
        for (var i = 0; i < _jobData.TotalChunksToJalderen; i++)
        {
            var request = new StructureResultRequest
            {
                JobId = _jobData.JobId,
                StringData = chunksArray[i],
                Sync = _jobData.SyncDefData,
                Type = GetChunkType(i),
                ChunkNumber = i + 1,
                TotalChunks = _jobData.TotalChunksToJalderen
            };

            BaseResponse response;
            if (AppConfig.SaasMode)
            {
                response = await _jalderenApiWorker.SaveStructureResultCloudAsync(request, jalderenUrl, accessToken);

                // Unauthorized or MisdirectedRequest (421) gets one retry with a fresh token and
                // URL. A second Unauthorized fails the job and throws, and any other error throws.
                // On success the new token and URL are kept for later chunks.
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.MisdirectedRequest)
                {
                    var newToken = await _httpApiWorker.GetTokenFromSecurityService(_requestSettings.SaaSCustomerName);
                    var newJalderenUrl = await _httpApiWorker.GetServerUrlFromCloudAsync(newToken, AppConfig.SaasApiUrl + AppConfig.GetServerUrlFromCloudPath, _requestSettings.SaaSCustomerName);
                    if (newJalderenUrl.IsNullOrEmpty())
                    {
                        var message = $"ProcessStructureResultForJalderenAsync: Unable to get target BravaTia server url for customer {_requestSettings.SaaSCustomerName}. Request will not be proceed";
                        Logger.LogError(message);
                        throw new Exception(message);
                    }
                    newJalderenUrl = newJalderenUrl + "/" + AppConfig.BravaTiaApiSaveStructureResult;
                    response = await _jalderenApiWorker.SaveStructureResultCloudAsync(request, newJalderenUrl, newToken);
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        var errMessage = $"ProcessStructureResultForJalderenAsync: Got error while sending chunk to JALDEREN in cloud mode. Response status : {response.StatusCode}, Response message : {response.ErrorMessage}";
                        Logger.LogError(errMessage);
                        await HandleFailedJob(_dalSyncJob, _jobData, errMessage);
                        throw new Exception(errMessage);
                    }

                    if (response.HasError)
                    {
                        throw new Exception($"Error ProcessStructureResultForJalderenAsync in Cloud Mode for customer {_requestSettings.SaaSCustomerName}. Message={response.ErrorMessage}");
                    }
                    accessToken = newToken;
                    jalderenUrl = newJalderenUrl;
                }
            }
            else
            {
                response = await _jalderenApiWorker.SaveStructureResultAsync(request);
            }
            
            if (response.HasError)
            {
                throw new Exception($"Error ProcessStructureResultForJalderenAsync. Message={response.ErrorMessage}");
            }
        }
    }
    
    /// <summary>
    /// End is checked before Start, so a single chunk (total 1, i 0) is tagged End; with 3 chunks
    /// the tags are Start, Full, End.
    /// </summary>
    private ChunkType GetChunkType(int i)
    {
        var type = ChunkType.Full;
        if (i == (_jobData.TotalChunksToJalderen - 1))
        {
            type = ChunkType.End;
        }
        else if (i == 0)
        {
            type = ChunkType.Start;
        }
        return type;
    }
    
    private async Task PublishScanResultToLdapConnector()
    {
        Logger.Log(LogLevel.Debug, default, new CustomerLogEvent($"ScanResultJobWorker | PublishScanResultToLdapConnector started for {_requestSettings.SaaSCustomerName}").WithProperty("customerName", _requestSettings.SaaSCustomerName), null, CustomerLogEvent.Formatter);
        
        // An empty result only logs a warning and does not return; every publish call below is
        // guarded by Any(), so nothing is sent.
        if (_structureResult.NewEntities.Count == 0 &&
            _structureResult.ChangedEntities.Count == 0 &&
            _structureResult.ChangedSyncEntities.Count == 0 &&
            _structureResult.DeletedSyncEntities.Count == 0
           )
        {
            Logger.Log(LogLevel.Warning, default, new CustomerLogEvent($"ScanResultJobWorker | PublishScanResultToLdapConnector, sending data will not be done to LdapConnector, because result is empty, customer {_requestSettings.SaaSCustomerName}").WithProperty("customerName", _requestSettings.SaaSCustomerName), null, CustomerLogEvent.Formatter);
        }
    
        // A new publisher is built per call; the four kinds go out in a fixed order: new entities,
        // changed entities, changed relations, deleted relations.
        var worker = new LdapConnectorPublisherWorker(GetLogger<LdapConnectorPublisherWorker>(), _requestSettings.SaaSCustomerName, AppConfig, _mapper);
        
        if (_structureResult.NewEntities.Any())
        {
            await worker.PublishNewEntitiesEventAsync(_structureResult.NewEntities, _structureResult.EntitiesUpdatedProperties);
        }

        if (_structureResult.ChangedEntities.Any())
        {
            await worker.PublishChangedEntitiesEventAsync(_structureResult.ChangedEntities, _structureResult.EntitiesUpdatedProperties);
        }

        if (_structureResult.ChangedSyncEntities.Any())
        {
            await worker.PublishChangedSyncEntitiesEventAsync(_structureResult.ChangedSyncEntities);
        }

        if (_structureResult.DeletedSyncEntities.Any())
        {
            await worker.PublishDeletedSyncEntitiesEventAsync(_structureResult.DeletedSyncEntities);
        }
        
        Logger.Log(LogLevel.Debug, default, new CustomerLogEvent($"ScanResultJobWorker | PublishScanResultToLdapConnector finished for {_requestSettings.SaaSCustomerName}").WithProperty("customerName", _requestSettings.SaaSCustomerName), null, CustomerLogEvent.Formatter);
    }

    /// <summary>
    /// Same pattern for the DS connector: one DsRequestWorker per call, also given the sync
    /// definition, sending each non-empty category in the same order.
    /// </summary>
    private async Task PublishDsScanResult()
    {
        Logger.Log(LogLevel.Debug, default, new CustomerLogEvent($"ScanResultJobWorker | PublishDsScanResult started for customer {_requestSettings.SaaSCustomerName}").WithProperty("customerName", _requestSettings.SaaSCustomerName), null, CustomerLogEvent.Formatter);
        
        var worker = new DsRequestWorker(GetLogger<DsRequestWorker>(), AppConfig, _requestSettings.SaaSCustomerName, _mapper, _jobData.SyncDefData);
        
        if (_structureResult.NewEntities.Any())
        {
            await worker.SendNewEntitiesRequestAsync(_structureResult.NewEntities, _structureResult.EntitiesUpdatedProperties);
        }

        if (_structureResult.ChangedEntities.Any())
        {
            await worker.SendChangedEntitiesRequestAsync(_structureResult.ChangedEntities, _structureResult.EntitiesUpdatedProperties);
        }

        if (_structureResult.ChangedSyncEntities.Any())
        {
            await worker.SendChangedSyncEntitiesRequestAsync(_structureResult.ChangedSyncEntities);
        }

        if (_structureResult.DeletedSyncEntities.Any())
        {
            await worker.SendDeletedSyncEntitiesRequestAsync(_structureResult.DeletedSyncEntities);
        }
    }
    #endregion
}
