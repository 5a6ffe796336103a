/*
 * Stores one chunk of an agent's binary scan upload for a sync job, and reports which chunks of a
 * job are still missing. ProcessSaveScanResultAsync keeps the request and the loaded job in
 * instance fields. It then checks that the job exists and that its agent is neither disabled nor
 * suspended, rejects a chunk number that is already stored, reads the whole request body and saves
 * it as Base64. The private helpers read those fields, so they work only after that method has set
 * them. Every failure is caught and written into the returned response instead of being thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface;
using BravaTia.Ldap.Models.Interface.Dal;
using BravaTia.Ldap.Models.Interface.ServiceWorkers;
using BravaTia.Ldap.Models.Response;

namespace BravaTia.Ldap.Service.Workers
{
    public class ScanResultWorker : BaseWorker, IScanResultWorker
    {

        private readonly IDalScanResult _dalScanResult;
        private readonly IDalSyncJob _dalSyncJob;
        private readonly IDalAgent _dalAgent;

        /// <summary>
        /// Set at the start of each ProcessSaveScanResultAsync call and read by ValidateJob and
        /// SaveBinScanDataAsync; it is null when the job id is not found.
        /// </summary>
        private SyncJobData _jobData;
        /// <summary>
        /// Kept so that GetBodyBinaryAsync can read the body without taking a parameter.
        /// </summary>
        private HttpRequest _request;

        public ScanResultWorker(ILogger<ScanResultWorker> logger, ILdapServiceAppConfig appConfig,IDalScanResult dalScanResult, IDalSyncJob dalSyncJob, IDalAgent dalAgent) :base(logger, appConfig)
        {
            _dalScanResult = dalScanResult;
            _dalSyncJob = dalSyncJob;
            _dalAgent = dalAgent;
        }

        public async Task<BaseResponse> ProcessSaveScanResultAsync(HttpRequest request, int jobId, int chunkNumber)
        {
            _request = request;

            Logger.LogDebug($"ScanResultWorker: start ProcessSaveScanResultAsync. jobId={jobId}, chunkNumber={chunkNumber}");
            BaseResponse response = new BaseResponse();
            try
            {
                _jobData = await _dalSyncJob.GetJobByIdAsync(jobId);
                // Throws for an unknown job or a disabled or suspended agent. The catch below
                // turns that into an error response, so no chunk is saved.
                ValidateJob(jobId);
                await SaveBinScanDataAsync(chunkNumber);
                Logger.LogDebug($"ScanResultWorker: finish ProcessSaveScanResultAsync. jobId={jobId}, chunkNumber={chunkNumber}");
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, "ScanResultWorker::ProcessBinScanResult error");
            }
            return response;
        }

        public async Task<MissingChunksResponse> GetMissingChunksAsync(int jobId)
        {
            Logger.LogDebug($"ScanResultWorker: GetMissingChunksAsync. jobId={jobId}");
            MissingChunksResponse response = new MissingChunksResponse();
            try
            {
                SyncJobData jobData = await _dalSyncJob.GetJobByIdAsync(jobId);
                // The agent's reported chunk total is passed along, so the data layer can compare
                // the stored chunk numbers against it.
                response.ChunksNumbers = await _dalScanResult.GetMissingChunksAsync(jobId, jobData.TotalChunksFromAgent);
            }
            catch (Exception ex)
            {
                WriteErrorResponse(response, ex, "ScanResultWorker::GetMissingChunksAsync error");
            }
            return response;
        }

        private async Task<byte[]> GetBodyBinaryAsync()
        {
            byte[] retVal;
            // 2048 is only the starting capacity; the stream grows to fit a larger body.
            await using (var ms = new MemoryStream(2048))
            {
                await _request.Body.CopyToAsync(ms);
                retVal = ms.ToArray();
            }
            return retVal;
        }

        private void ValidateJob(int jobId)
        {
            if (_jobData == null)
            {
                throw new Exception($"ScanResultWorker error: job {jobId} is not exists");
            }

            LdapAgentConfig agentData = _dalAgent.GetAgentAsync(_jobData.AgentId).Result;

            // Only these two statuses reject the job; every other status lets the chunk through.
            if (agentData.Status == AgentStatus.Disabled)
            {
                throw new Exception($"Agent {agentData.AgentId} is disabled");
            }

            if (agentData.Status == AgentStatus.Suspended)
            {
                throw new Exception($"ScanResultWorker::JobIsValid. agent {agentData.AgentId} is suspended");
            }
        }

        private async Task SaveBinScanDataAsync(int chunkNumber)
        {
            // Checked before the body is read, so a repeated chunk is rejected without buffering
            // its upload.
            bool isScanExists = await _dalScanResult.ChunkAlreadyExists(_jobData.JobId, chunkNumber);
            if(isScanExists) 
                throw new Exception($"SaveBinScanDataAsync error: chunk {chunkNumber} already exists for job {_jobData.JobId}");

            byte[] scanArray = await GetBodyBinaryAsync();
            // Base64 text is about four thirds the size of the bytes, for example 3000 bytes
            // become 4000 characters.
            string encodedBase64 = Convert.ToBase64String(scanArray);
            ScanResultData scanData = new ScanResultData
            {
                Job = _jobData,
                ScanData = encodedBase64,
                ChunkNumber = chunkNumber
            };

            await _dalScanResult.SaveScanResultAsync(scanData);
        }


    }
}
