/*
 * Runs one LDAP directory synchronization as a Quartz job and reports each stage of it to a server
 * over HTTP. Execute loads the config and the job data map, marks the job as executing, and hands
 * off to DoJobWork. DoJobWork either queues the job behind another one or calls DoExecuteJobWork.
 * That method asks the server whether a job is already running, registers the job as Requested and
 * runs DoSyncWork, which scans, filters by delta and uploads in chunks, before marking the job
 * Success. It then reloads config, starts queued jobs, sends a fail request if needed and
 * reschedules. The fields _hasError and _errorMessage are shared state: each server call
 * overwrites them, and later steps read them to decide whether to go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Quartz;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Agent.Workers;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.Response;
using Newtonsoft.Json;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Request;
using SyncDefinition = BravaTia.Ldap.Models.SyncDefinition;
using Microsoft.Extensions.Configuration;
using BravaTia.Ldap.Agent.Models.Interface;
using NLog;
using BravaTia.Ldap.Common;
using static BravaTia.Ldap.Agent.Models.AgentHelper;

namespace BravaTia.Ldap.Agent.Jobs
{
	public class LdapSyncJob : IJob
	{
		/// <summary>
		/// Assigned from the job data map in Execute, not in the constructor.
		/// </summary>
		private IConfigurationRoot _config;
		/// <summary>
		/// Quartz job key name; used in logs and as the key for the executing list, the queue and
		/// the job cache.
		/// </summary>
		public string CurrentExecutingJobName;
		private Logger? _logger;
		/// <summary>
		/// Holds the outcome of whichever step ran last, so the order of calls decides what a later
		/// check sees.
		/// </summary>
		private bool _hasError;
		private string? _errorMessage;
		/// <summary>
		/// Chunk count from the last upload, sent as TotalChunksFromAgent with every status update;
		/// it stays 0 until SendScanResultByByteChunks runs.
		/// </summary>
		private int _totalChunks;
		/// <summary>
		/// Numbered chunks kept on the instance after upload so ReSendMissingChunks can look them
		/// up by the numbers the server reports.
		/// </summary>
		private List<KeyValuePair<int, byte[]>> _chunksList;
		/// <summary>
		/// A fresh value for each Execute call, so this run can be told apart in the executing list
		/// from another run with the same job name.
		/// </summary>
		private string? _localGuid;
		/// <summary>
		/// Set by SendDataByChunks; when true, UpdateJobStatus skips resending missing chunks.
		/// </summary>
		public bool IsEmptyScanResult;
		/// <summary>
		/// Token read once per Execute; tokens from ReNewJwt are used only for the single retry
		/// that follows a 401 and are not stored here.
		/// </summary>
		private string? _jwt;
		private bool _boolVal;
		/// <summary>
		/// Marks a "sync now" run; it changes which sync definition the helpers return, whether the
		/// running check is skipped, and the suffix of the active-objects path.
		/// </summary>
		private bool _considerSyncNow;
		private readonly IHttpHelper _httpHelper;

		public LdapSyncJob(IHttpHelper httpHelper)
		{
			_httpHelper = httpHelper;
			// Replaced by Program.Logger at the start of Execute.
			_logger = AgentHelper.GetDefaultLogger();
			_totalChunks = 0;
			_chunksList = [];
			_hasError = false;
		}

		public async Task Execute(IJobExecutionContext context)
		{
			// Resets the error state so a failure from an earlier run of this instance does not
			// block this one.
			_hasError = false;
			_errorMessage = "";

			try
			{
				_logger = Program.Logger;

				CurrentExecutingJobName = context.JobDetail.Key.Name;
				_logger!.Debug("job's " + CurrentExecutingJobName + " Execute section started locally");
				
				var scheduler = await JobsSchedulingLogic.GetScheduler("SchedulerLdapSyncJobs");
				var thisJobDataMap = context.MergedJobDataMap;
				// These casts throw when the keys are missing or hold another type; the outer
				// catch logs the exception and the job ends without rescheduling.
				_config = (IConfigurationRoot)thisJobDataMap["config"];
				_considerSyncNow = (bool)thisJobDataMap["considerSyncNow"];

				var confObj = new AgentConfigApp(_config);
				var lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);
				// Program.AllowParallel is process-wide state that other jobs also read and
				// overwrite.
				Program.AllowParallel = lcConfig.AllowParallel ?? false;
				
				_jwt = SerializeWorker.GetJwt();
				_localGuid = Guid.NewGuid().ToString();

				// The job is marked as executing before any work, and the finally block clears the
				// mark even when DoJobWork throws.
				SyncJobHelper.UpdateCurrentlyExecutingInList(true, CurrentExecutingJobName, _localGuid);
				try
				{
					var sjDataExtInit = (SyncJobDataExt)thisJobDataMap["sjDataExtInit"];
					// When the agent status is not Run or connection data is missing, nothing is
					// synchronized and the job is not rescheduled here.
					if (lcConfig.Status == AgentStatus.Run && HasConnectionData(lcConfig, _logger))
					{
						await DoJobWork(lcConfig, context, scheduler, confObj, sjDataExtInit, _localGuid);
					}
				}
				finally
				{
					SyncJobHelper.UpdateCurrentlyExecutingInList(false, CurrentExecutingJobName, _localGuid);
				}

				if (confObj.FlushMemory)
				{
					AgentHelper.FlushMemory();
				}
			}
			catch (Exception e)
			{
				_logger!.Error(e, "Error occured while executing job LdapSyncJob.");
			}
		}
		
		public async Task DoJobWork(LdapAgentConfig lcConfig, IJobExecutionContext context, 
			IScheduler? scheduler, AgentConfigApp confObj, SyncJobDataExt sjDataExtInit, string localGuid)
		{
			var allowParallel = lcConfig.AllowParallel ?? false;
			// In sequential mode, a job that finds another LDAP job executing is queued and
			// returns at once; its rescheduling is left to the queue.
			if(!allowParallel && SyncJobHelper.IsOtherLdapJobExecuting(CurrentExecutingJobName, localGuid))
			{
				SyncJobScheduling.AddJobToQueue(context, CurrentExecutingJobName, _logger);
				return;
			}
			
			// With no scheduler nothing runs, because DoExecuteJobWork needs it to start queued
			// jobs and reschedule.
			if (scheduler != null)
			{
				await DoExecuteJobWork(lcConfig, confObj, sjDataExtInit, scheduler, context);
			}
		}

		public async Task DoExecuteJobWork(LdapAgentConfig lcConfig, AgentConfigApp confObj, 
			SyncJobDataExt sjDataExtInit, IScheduler scheduler, IJobExecutionContext context)
		{
			List<SyncJobDataExt> sjList;
			SyncDefinition.SyncDef syncDef;
			SyncJobDataExt sjDataExt;

			try
			{
				// Fills sjDataExt and sjList through out parameters; sjList is used later to
				// choose between saving and updating the local job info.
				syncDef = SyncJobHelper.GetSyncDefForJob(sjDataExtInit, out sjDataExt, out sjList, CurrentExecutingJobName, _considerSyncNow);
				if (_considerSyncNow)
				{
					// A sync-now run for a single entity (EntityId non-zero) skips the server's
					// running-job check and is treated as not running.
					if(sjDataExt.EntityId!=0)
					{
						_boolVal = false;
					}
					else
					{
						_boolVal = await GetResultRunningJob(lcConfig, confObj, syncDef);						
					}
				}
				else
				{
					_boolVal = await GetResultRunningJob(lcConfig, confObj, syncDef);
				}

				// At this point _hasError can only have come from GetResultRunningJob, because
				// Execute reset it.
				if (_hasError)
				{
					_logger!.Error($"Running job check failed for job {CurrentExecutingJobName}, synchronization will not be performed");
				}
				else if (!_boolVal)
				{
					// check that synchronization was not executed recently
					var isJobExecuting = SyncJobHelper.IfSyncJobIsExecuting(sjDataExt);
					if (!isJobExecuting)
					{
						var sjData = SyncJobHelper.PrepareSyncJobData(sjDataExt, _considerSyncNow);

						var saveOrUpdateJobsResult = "";
						// Registers the job with the server as Requested; the server's reply
						// supplies the JobId for a new job.
						var result = await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Requested, true);
						if (result.IsSuccessStatusCode)
						{
							saveOrUpdateJobsResult = SaveOrUpdateJobs(result, sjData, sjList, syncDef);
						}
						else
						{
							saveOrUpdateJobsResult = $"Error from Server while POST to api/agent/syncjob: {result.StatusCode}; {result.ReasonPhrase}";
							_logger!.Error(saveOrUpdateJobsResult);
						}

						if (saveOrUpdateJobsResult != "OK")
						{
							var message = $"Directory Scan will NOT BE performed because of error: {saveOrUpdateJobsResult}";
							_logger!.Error(message);
						}
						else
						{
							// DoSyncWork leaves _hasError set when any step fails; only a clean
							// run is reported as Success.
							await DoSyncWork(syncDef, lcConfig, confObj, sjData);

							if (!_hasError)
								await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Success, true);
						}
					}
				}
				else
				{
					//check if we got here while sequential mode enabled
					if (Program.AllowParallel)
					{
						_logger?.Info($"Got BoolVal = true while verifying running job {CurrentExecutingJobName}, but cause of parallel mode, synchronization will not be performed");
					}
					else
					{
						_logger?.Info($"Got BoolVal = true while verifying running job {CurrentExecutingJobName}, but cause of sequential mode, trying to add this job to jobs Queue...");
						// Sequential mode: the server reports this sync definition as running, so
						// the job is queued and retried later rather than dropped.
						SyncJobScheduling.AddJobToQueue(context, CurrentExecutingJobName, _logger);
					}
				}
			}
			catch (Exception e)
			{
				_errorMessage = $"An error occurred in DoExecuteJobWork for job {CurrentExecutingJobName}: {e.Message}";
				_logger!.Error(e, _errorMessage);
				// Setting _hasError here makes the code after the try block send a fail request to
				// the server.
				_hasError = true;

				SyncJobHelper.UpdateJobStatusInCache(SyncJobStatus.Success, CurrentExecutingJobName, _considerSyncNow, _totalChunks, _logger);
			}
			
			// The config is read again because other jobs may have changed AllowParallel in the
			// file while this job ran.
			lcConfig = SerializeWorker.DeserializeConfigJsonFromFile(confObj.ConfigPath);
			Program.AllowParallel = lcConfig.AllowParallel ?? false; //reset it, in case when some other job changed allowParallel in json
			// Clears this run from the executing list before starting queued jobs, so it no longer
			// blocks them in sequential mode.
			SyncJobHelper.UpdateCurrentlyExecutingInList(false, CurrentExecutingJobName, _localGuid);
			await SyncJobScheduling.StartJobsFromQueueIfNeed(lcConfig, scheduler, _logger);
			
			// The job data is fetched again so the fail request and the rescheduling see the state
			// saved during this run.
			syncDef = SyncJobHelper.GetSyncDefForJob(sjDataExtInit, out sjDataExt, out sjList, CurrentExecutingJobName, _considerSyncNow);
			if (_hasError)
			{
				await SendFailJobRequest(sjDataExt, lcConfig, confObj, true);
			}
			// Reached in every outcome of the try block above, including queued and failed runs.
			await SyncJobScheduling.RescheduleJob(scheduler, syncDef, context, sjDataExt, CurrentExecutingJobName, _considerSyncNow, _logger);
		}
		
		/// <summary>
		/// Returns the server's BoolVal for this agent and sync definition. A non-success HTTP
		/// status is only logged and gives false without setting _hasError, so the job is treated
		/// as not running. A HasError body sets _hasError and also returns false.
		/// </summary>
		public async Task<bool> GetResultRunningJob(LdapAgentConfig lcConfig, AgentConfigApp confObj,
			SyncDefinition.SyncDef syncDef)
		{
			var boolVal = false;
			// The configured path holds the "{agentId}" and "{syncDefId}" placeholders; Replace is
			// case-sensitive, so they must match exactly.
			var getApiRunningJobsPath = 
				confObj.GetApiRunningJobsPath.Replace("{agentId}", lcConfig.AgentId.ToString())
				                             .Replace("{syncDefId}", syncDef.SyncDefId.ToString());
			var httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiRunningJobsPath, _jwt, confObj);
			// A 401 triggers one token renewal and a single retry; a second 401 falls through to
			// the failure branch.
			if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
			{
				var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
				httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiRunningJobsPath, newJwt, confObj);
			}
			
			if (httpResponseMessage.IsSuccessStatusCode)
			{
				var content = await httpResponseMessage.Content.ReadAsStringAsync();
				var msg = $"Ldap Service returned 'HasError' in method GetResultRunningJob while getting generic response from server (AgentId={lcConfig.AgentId}, syncDefId={syncDef.SyncDefId}): ";
				if (AgentHelper.IfHasError(content, msg, _logger))
				{
					_hasError = true;
					_errorMessage = msg;
					return false;
				}

				GenericResponse? res = JsonConvert.DeserializeObject<GenericResponse>(content);
				// A missing BoolVal counts as not running.
				boolVal = res!.BoolVal ?? false;
			}
			else
			{
				var message = $"Error from Server while GET Ldap Running Job REQUEST for agent {lcConfig.AgentId}, syncDefId {syncDef.SyncDefId}, error: {httpResponseMessage.StatusCode}; {httpResponseMessage.ReasonPhrase}";
				_logger!.Error(message);
			}
			return boolVal;
		}
		
		/// <summary>
		/// Only acts on the first cycle; otherwise it just returns 0. It resends the chunks the
		/// server lists as missing and returns how many were resent, for example three missing
		/// chunks move chunkNumber from 1 to 4 and the method returns 3.
		/// </summary>
		public async Task<int> ReSendMissingChunks(SyncJobData sjData,
                                                    LdapAgentConfig lcConfig, AgentConfigApp confObj)
		{
			_logger!.Info($"ReSendMissingChunks started for job {CurrentExecutingJobName}");
			int chunkNumber = 1;

			if (sjData.CycleNumber == 1)
			{
				var getMissingChunksUrl = confObj.GetApiMissingChunks;
				getMissingChunksUrl = getMissingChunksUrl.Replace("{jobId}", sjData.JobId.ToString());

				var httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getMissingChunksUrl,
					_jwt,
					confObj);
				if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
				{
					var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
					httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getMissingChunksUrl, newJwt, confObj);
				}
				
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					var content = await httpResponseMessage.Content.ReadAsStringAsync();
					var msg = "Ldap Service returned 'HasError' in method ReSendMissingChunks while getting Missing Chunks from server (AgentId=" + lcConfig.AgentId.ToString() + ", jobName = " +
					          CurrentExecutingJobName + "; jobId" + sjData.JobId.ToString() + "): ";
					if (AgentHelper.IfHasError(content, msg, _logger))
					{
						_hasError = true;
						_errorMessage = msg;
					}
					else
					{
						MissingChunksResponse? missingChunksResponse = JsonConvert.DeserializeObject<MissingChunksResponse>(content);
						_logger!.Info($"Missing chunks for resending (job {CurrentExecutingJobName}): " + string.Join(",", missingChunksResponse!.ChunksNumbers));
						
						// Upload concurrency comes from the same setting as the first upload.
						var parallelism = SyncJobHelper.GetCountThreadsUpload(confObj, _logger);
						var options = new ParallelOptions { MaxDegreeOfParallelism = parallelism };
						string sent = string.Empty;
                        await Parallel.ForEachAsync(missingChunksResponse.ChunksNumbers, options, async (numInMissingList, ct) =>
                        {
                            var chunkObj = _chunksList.FirstOrDefault(c => c.Key == numInMissingList);
                            _logger!.Info($"Trying to Resend missing chunk {chunkObj.Key} for job {CurrentExecutingJobName}");
                            var v = await SendOneChunk(chunkObj.Key, chunkObj.Value, lcConfig, confObj, sjData);
                            sent += v;
                            // The counter is shared by the parallel tasks, so it is incremented
                            // atomically.
                            Interlocked.Increment(ref chunkNumber);
                        });
						_logger!.Info($"Last re-sent missing chunks for job {CurrentExecutingJobName}: {sent}");
					}
					
				}
				else
				{
					_errorMessage = $"Error from Server while GET Missing Chunks for agent: {lcConfig.AgentId.ToString() + "; job = " + CurrentExecutingJobName}: " + httpResponseMessage.StatusCode.ToString() + "; " + httpResponseMessage.ReasonPhrase;
					_logger!.Error(_errorMessage);
					_hasError = true;
					// Returns without setting CycleNumber to 2.
					return chunkNumber;
				}
			}

			// Marks the resend as done so the MissingJobChunks branch of UpdateJobStatus does not
			// resend a second time.
			sjData.CycleNumber = 2; //means that we already try re-send missing chunks
			_logger!.Info($"ReSendMissingChunks finished for job {CurrentExecutingJobName}");
			return chunkNumber - 1;
		}
		
		/// <summary>
		/// Reports the failure to the server with the current _errorMessage, trying up to
		/// CountAttempts times. If CountAttempts is 0 or needRequest is false, no request is sent
		/// and null is returned. Otherwise the last response is returned.
		/// </summary>
		public async Task<HttpResponseMessage?> SendFailJobRequest(SyncJobDataExt sjDataExt, LdapAgentConfig lcConfig, 
			AgentConfigApp confObj, bool needRequest)
		{
			_logger!.Info($"Trying to send fail job request for job {CurrentExecutingJobName}");
			HttpResponseMessage? httpResponseMessage = null;
			
			if (needRequest)
			{
				var countAttempts = Convert.ToInt32(confObj.CountAttempts);
				var postApiPath = confObj.PostApiFailJobPath;

				FailJobRequest failJobRequest = new()
				{
					AgentId = lcConfig.AgentId,
					JobId = sjDataExt.JobId,
					SyncDefName = sjDataExt.SyncDefData!.Name,
					ErrorMessage = _errorMessage
				};

				for (int i = 0; i < countAttempts; i++)
				{
					// A 2xx response ends the loop whether or not its body reports HasError.
					httpResponseMessage = await _httpHelper.PostHttpObject(lcConfig, postApiPath, failJobRequest, _jwt, confObj);
					if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
					{
						var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
						httpResponseMessage = await _httpHelper.PostHttpObject(lcConfig, postApiPath, failJobRequest, newJwt, confObj);
					}
					
					if (httpResponseMessage.IsSuccessStatusCode)
					{
						var result = await httpResponseMessage.Content.ReadAsStringAsync();
						var errorSting = $"Ldap Service returned 'HasError' while sending fail job request for job {CurrentExecutingJobName}: ";
						
						//we have to check if server returned error, because we could get 200 from httpResponseMessage?.IsSuccessStatusCode
						//but in returned json JobID<=0, and in this case we have to try to send fail request again
						if (AgentHelper.IfHasError(result, errorSting, _logger))
						{
							_hasError = true;
							_errorMessage = errorSting;
							break;
						}

						_hasError = false;
						break;
					}
					
					// A non-success status is logged, then the loop waits ReSendDelay before the
					// next attempt.
					_errorMessage = $"Error from Server while sending fail job request for job {CurrentExecutingJobName} to POST api/agent/syncJob/fail: {httpResponseMessage?.StatusCode}; {httpResponseMessage?.ReasonPhrase}";
					_logger.Error(_errorMessage);
					_hasError = true;
					await Task.Delay(JobsConstants.ReSendDelay);
				}
			}

			_logger!.Info($"SendFailJobRequest for job {CurrentExecutingJobName} exited with _hasError = {_hasError}");
			return httpResponseMessage;
		}

		//status update without internal job step update
		public async Task<HttpResponseMessage?> UpdateJobStatus(SyncJobData sjData, LdapAgentConfig lcConfig,
			AgentConfigApp confObj, SyncJobStatus status, bool needRequest)
		{
			// The status is written to sjData and to the local cache before any request, so the
			// cache changes even when needRequest is false or every POST fails.
			if (status == SyncJobStatus.Success)
				_logger!.Info($"Start updating job {CurrentExecutingJobName} on status {status}");

			sjData.Status = status;
			// Zero until chunks have been built, so the server can compare it with the chunks it
			// received.
			sjData.TotalChunksFromAgent = _totalChunks;
			SyncJobHelper.UpdateJobStatusInCache(status, CurrentExecutingJobName, _considerSyncNow, _totalChunks, _logger);
			HttpResponseMessage? resultUpdateJobStatus = null;
			
			if (needRequest)
			{
				var countAttempts = Convert.ToInt32(confObj.CountAttempts);
				for (int i = 0; i < countAttempts; i++)
				{
					resultUpdateJobStatus =
						await _httpHelper.PostHttpObject(lcConfig, confObj.PostApiSyncJobPath, sjData, _jwt, confObj);
					if (resultUpdateJobStatus.StatusCode == HttpStatusCode.Unauthorized)
					{
						var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
						resultUpdateJobStatus =
							await _httpHelper.PostHttpObject(lcConfig, confObj.PostApiSyncJobPath, sjData, newJwt, confObj);
					}
					
					if (resultUpdateJobStatus.IsSuccessStatusCode)
					{
						var content = await resultUpdateJobStatus.Content.ReadAsStringAsync();
						var msg = "Ldap Service returned 'HasError' Updating job " + CurrentExecutingJobName + " on status " + status.ToString() + ": ";
						if (AgentHelper.IfHasError(content, msg, _logger))
						{
							_hasError = true;
							_errorMessage = msg;
							// The body is parsed again to read the error type, which decides
							// whether missing chunks are resent.
							BaseResponse? response = JsonConvert.DeserializeObject<BaseResponse>(content);
							// When the server reports missing chunks on the first cycle, the
							// chunks are resent and Success is posted again, whatever status this
							// call was sent for. After ReSendMissingChunks has set CycleNumber to
							// 2, a second MissingJobChunks reply in the nested call only breaks
							// out.
							if(response.ErrorType == ResponseErrorType.MissingJobChunks && sjData.CycleNumber == 1)
							{
								_logger!.Warn("Got ResponseErrorType.MissingJobChunks from server, will try re-send missing chunks...");
								if (!IsEmptyScanResult)
								{
									await ReSendMissingChunks(sjData, lcConfig, confObj);
								}
								await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Success, true);
								// The outcome of the recursive update decides _hasError.
							}
							break;
						}

						_hasError = false;
						break;
					}

					// A non-success status is logged, then the loop waits ReSendDelay before the
					// next attempt; after the last attempt _hasError stays true.
					_errorMessage = "Error from Server while Update status" + status.ToString() + " to POST to api/agent/syncjob: " + resultUpdateJobStatus.StatusCode.ToString() + "; " +
					                resultUpdateJobStatus.ReasonPhrase;
					_logger.Error(_errorMessage);
					_hasError = true;
					await Task.Delay(JobsConstants.ReSendDelay);
				}
			}
			
			_logger!.Info($"job's {CurrentExecutingJobName} StatusUpdate={status}");
			return resultUpdateJobStatus;
		}
		
		/// <summary>
		/// Reads the Requested reply synchronously and returns "OK" on success or the server's
		/// error message, which the caller compares with "OK".
		/// </summary>
		public string SaveOrUpdateJobs(HttpResponseMessage result, SyncJobData sjData,
			List<SyncJobDataExt> sjList, SyncDefinition.SyncDef syncDef)
		{
			var strResponse = result.Content.ReadAsStringAsync().Result;
			string saveOrUpdateJobsResult = "";
			BaseResponse? baseResponse = JsonConvert.DeserializeObject<BaseResponse>(strResponse);
			if (baseResponse.HasError)
			{
				saveOrUpdateJobsResult = baseResponse.ErrorMessage;
				_errorMessage = $"Ldap Service returned 'HasError' on job {CurrentExecutingJobName} while saving or updating job info: " + saveOrUpdateJobsResult;
				_logger!.Error(_errorMessage);
				_hasError = true;
			}
			else
			{
				// JobId 0 marks a job not yet known to the server; it takes the server's
				// NewObjectId, or 0 when that is null.
				if (sjData.JobId == 0)
				{
					sjData.JobId = baseResponse.NewObjectId ?? 0;
				}

				// Saves new local job info when no entry has this SyncDefId; otherwise it updates
				// the existing entry.
				var syncJobExist = sjList.Where(s => s.SyncDefId == sjData.SyncDefId).ToList();
				if (!syncJobExist.Any())
				{
					SyncJobHelper.SaveJobInfo(sjData, syncDef, CurrentExecutingJobName, _logger);
				}
				else
				{
					SyncJobHelper.UpdateJobInfo(sjData, syncDef, CurrentExecutingJobName, _considerSyncNow, _logger);
				}

				saveOrUpdateJobsResult = "OK";
				_hasError = false;
			}

			return saveOrUpdateJobsResult;
		}
		
		/// <summary>
		/// Requests the active users or computers only when ActiveObjectsOnly is 1; otherwise it
		/// returns null without a request and leaves _hasError unchanged.
		/// </summary>
		async Task<JalderenActiveObjectsResponse?> GetActiveObjectsResponse(SyncDefinition.SyncDef syncDef, LdapAgentConfig lcConfig, AgentConfigApp confObj)
		{
			JalderenActiveObjectsResponse? activeObjectsResponse = null;
			if (syncDef.ActiveObjectsOnly == 1)
			{
				// The path is the configured prefix with "1" or "0" appended for sync-now; every
				// type other than User uses the computers path.
				var getApiPath = _considerSyncNow ? "1":"0";
				if (syncDef.ObjectsTypeToSync == ActiveObjectType.User)
				{
					getApiPath = confObj.GetApiActiveUsersPath + getApiPath;
				}
				else
				{
					getApiPath = confObj.GetApiActiveComputersPath + getApiPath; 
				}

				var httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiPath, _jwt, confObj);
				if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
				{
					var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
					httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, getApiPath, newJwt, confObj);
				}
				
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					var content = await httpResponseMessage.Content.ReadAsStringAsync();
					var msg = "Ldap Service returned 'HasError' on job " + CurrentExecutingJobName + " in method GetActiveObjectsResponse while getting Active Objects from server (AgentId=" + lcConfig.AgentId.ToString() + ", SyncDefId = " + syncDef.SyncDefId.ToString() + "): ";
					if (AgentHelper.IfHasError(content, msg, _logger))
					{
						_hasError = true;
						_errorMessage = msg; 
						activeObjectsResponse = null;
					}
					else
					{
						activeObjectsResponse = JsonConvert
							.DeserializeObject<JalderenActiveObjectsResponse>(content);
						_hasError = false;
						_logger!.Info($"For job {CurrentExecutingJobName}: count of active objects to find {activeObjectsResponse!.Objects.Count}");
					}
				}
				else
				{
					_errorMessage = $"Error from Server while GetActiveObjects: {httpResponseMessage.StatusCode}; {httpResponseMessage.ReasonPhrase}";
					_logger!.Error(_errorMessage);
					_hasError = true;
				}
			}

			return activeObjectsResponse;
		}

		public async Task DoSyncWork(SyncDefinition.SyncDef syncDef, LdapAgentConfig lcConfig, AgentConfigApp confObj, SyncJobData sjData)
		{
			bool oneEntitySync = false;

			// A failed active-objects request stops the sync before any status change is posted.
			var activeObjectsResponse = await GetActiveObjectsResponse(syncDef, lcConfig, confObj);
			if (_hasError)
				return;

			await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Working, true);
			
			// The domain password is saved before the scan and written back afterwards, so syncDef
			// keeps its value whatever the worker does to it during the scan.
			string syncDefPassword = syncDef.Domain.Password;
			
			SyncWorker syncWorker = new SyncWorker(_logger, syncDef, activeObjectsResponse, confObj);
			SyncScanResult? syncScanResult;

			// Single-entity mode is chosen when either the numeric id or the LDAP unique id is
			// present; for example EntityId 0 with a non-empty unique id still syncs one entity.
			if (sjData.EntityId != 0 || !sjData.EntityLdapUniqueId.IsNullOrEmpty())
			{
				syncScanResult = syncWorker.SyncAnEntity(sjData.EntityId, sjData.EntityLdapUniqueId);
				oneEntitySync = true;
			}
			else
			{
				syncScanResult = syncWorker.Synchronize();
			}

			syncDef.Domain.Password = syncDefPassword;
			_logger!.Info($"For job {CurrentExecutingJobName}: got SyncScanResult with Entities count {syncScanResult.Entities!.Count}, " +
			                    $"EntryProperties count {syncScanResult.EntryProperties!.Count}");
				
			// After this call _hasError reflects only the Ready update, which decides whether data
			// is sent.
			await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Ready, true);
			if (_hasError)
				return; //because we got error returning result while updating job status

			// In delta mode, the entities already stored on the server are fetched so the scan
			// result can be reduced to changes before upload.
			if (confObj.SendOnlyChangedEntities)
			{
				var httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, confObj.GetApiDbEntitiesPath,
                                                                                _jwt, confObj);
				if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
				{
					var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
					httpResponseMessage = await _httpHelper.GetHttpResponse(lcConfig, confObj.GetApiDbEntitiesPath,
						newJwt, confObj);
				}
				
				if (httpResponseMessage.IsSuccessStatusCode)
				{
					var content = await httpResponseMessage.Content.ReadAsStringAsync();
					var msg = "Ldap Service returned 'HasError' on job " + CurrentExecutingJobName + " in method DoSyncWork while getting Changed Entities from server (AgentId=" + lcConfig.AgentId.ToString() + ", SyncDefId = " + syncDef.SyncDefId.ToString() + "): ";
					if (AgentHelper.IfHasError(content, msg, _logger))
					{
						_hasError = true;
						_errorMessage = msg;
					}
					else
					{
						ChangedEntityResponse? changedEntityResponse = JsonConvert
							.DeserializeObject<ChangedEntityResponse>(content);

						if (!_hasError)
						{
							_logger!.Info("Delta configuration Enabled, only changes will be sent");
							await SendDataByChunks(true, syncScanResult, syncDef, changedEntityResponse, oneEntitySync, 
								lcConfig, confObj, sjData);
						}
					}
				}
				else
				{
					_errorMessage = $"Error while GET Changed Entities from server: {httpResponseMessage.StatusCode}; {httpResponseMessage.ReasonPhrase}";
					_logger!.Error(_errorMessage);
					_hasError = true;
				}
			}
			else
			{
				_logger!.Info("Delta configuration Disabled, all objects will be sent to DSS");
				await SendDataByChunks(false, syncScanResult, syncDef, null, oneEntitySync, 
					lcConfig, confObj, sjData);
			}		
		}

		/// <summary>
		/// Filters the scan result only in delta mode and uploads it only when it is not empty.
		/// IsEmptyScanResult is set on every call and is later read by UpdateJobStatus.
		/// </summary>
		async Task SendDataByChunks(bool checkDelta, SyncScanResult syncScanResult, SyncDefinition.SyncDef syncDef, 
			ChangedEntityResponse? respChangedEntity, bool oneEntitySync,
			LdapAgentConfig lcConfig, AgentConfigApp confObj, SyncJobData sjData)
		{
			ScanResultProcessing scanResult = new ScanResultProcessing(CurrentExecutingJobName, _logger);
			if (checkDelta)
			{
				scanResult.ProcessSyncScanResult(syncDef, syncScanResult, respChangedEntity, oneEntitySync);
			}
			IsEmptyScanResult = scanResult.CheckIsEmptyScanResult(syncScanResult);

			if (!IsEmptyScanResult)
			{
				await SendScanResultByByteChunks(syncScanResult, lcConfig, confObj, sjData);
			}
		}

		/// <summary>
		/// Posts one chunk to the save path followed by JobId and chunk number, for example JobId
		/// 42 and chunk 3 give ".../42/3". It retries up to CountAttempts times and always returns
		/// "number;" for the caller's log.
		/// </summary>
		public async Task<string> SendOneChunk(int sendNumber, byte[] chunk,
			LdapAgentConfig lcConfig, AgentConfigApp confObj, SyncJobData sjData)
		{
			bool flagSuccessStatus = false;

			try
			{
				string postUrl = confObj.PostApiSaveEntitiesPath + sjData.JobId.ToString() + "/" + sendNumber.ToString();
				HttpResponseMessage result = new HttpResponseMessage();

				var countAttempts = Convert.ToInt32(confObj.CountAttempts);
				for (int i = 0; i < countAttempts; i++)
				{
					result = await _httpHelper.PostHttpByteArray(lcConfig, postUrl, chunk, _jwt, confObj);
					if (result.StatusCode == HttpStatusCode.Unauthorized)
					{
						var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
						result = await _httpHelper.PostHttpByteArray(lcConfig, postUrl, chunk, newJwt, confObj);
					}
					
					// The first 2xx response ends the loop; a HasError body is logged but is
					// cleared again below.
					if (result.IsSuccessStatusCode)
					{
						flagSuccessStatus = true;
						var content = await result.Content.ReadAsStringAsync();
						var msg = "Ldap Service returned 'HasError' on job " + CurrentExecutingJobName + " in method SendScanResultByByteChunks for saving ChunkNumber " + sendNumber.ToString() +
						          " (AgentId=" + lcConfig.AgentId.ToString() + "): ";
						if (AgentHelper.IfHasError(content, msg, _logger))
						{
							_hasError = true;
							_errorMessage = msg;
							break;
						}

						_hasError = false;
						break;
					}

					flagSuccessStatus = false;
					_errorMessage = "Attempt " + i.ToString() + "for saving chunk on server failed with error: " + result.StatusCode.ToString() + "; " + result.ReasonPhrase;
					_logger!.Error(_errorMessage);
					_hasError = true;
					await Task.Delay(JobsConstants.ReSendDelay);
				}

				if (!flagSuccessStatus)
				{
					_errorMessage = "Error while POST to server for saving Chunk " + sendNumber.ToString() + ": " + result.StatusCode.ToString() + "; " + result.ReasonPhrase;
					_logger!.Error(_errorMessage);
					_hasError = true;
				}

				// A failed chunk does not fail the job here: the Success update gets MissingJobChunks and
				// ReSendMissingChunks sends it again; only the exception path keeps _hasError true.
				_hasError = false;
			}
			catch (Exception e)
			{
				// Only an exception leaves _hasError true, which makes DoExecuteJobWork report the
				// job as failed.
				_hasError = true;
				_errorMessage = "An exception occured on job " + CurrentExecutingJobName + " in method SendOneChunk for saving ChunkNumber " + sendNumber.ToString() +
				                " (AgentId=" + lcConfig.AgentId + ")";
				_logger!.Error(e, _errorMessage);
			}
			
			_logger!.Info($"For job {CurrentExecutingJobName}: chunk number {sendNumber} was sent successfully on server");
			
			return $"{sendNumber};";
		}

		/// <summary>
		/// Serializes the scan result, splits it into numbered chunks, posts Saving with the chunk
		/// total, then uploads the chunks in parallel. The returned Status is always Saving, and
		/// ChunksCount is the number of chunks processed.
		/// </summary>
		public async Task<SendScanResult> SendScanResultByByteChunks(SyncScanResult syncScanResult, 
			LdapAgentConfig lcConfig, AgentConfigApp confObj, SyncJobData sjData)
		{
			_logger!.Info("For job " + CurrentExecutingJobName + ": starting sending ScanResult by byte chunks...");
			byte[] arrayToSend = Utils.ObjectToByteArray(syncScanResult);
			int amountBytesForChunk = 0;
			// Chunk size settings are in units of 1000 bytes, for example a DataChunkSize of 500
			// gives 500000 bytes per chunk.
			if (confObj.CloudMode)
				amountBytesForChunk = Convert.ToInt32(confObj.DataChunkSizeCloud) * 1000;
			else
				amountBytesForChunk = Convert.ToInt32(confObj.DataChunkSize) * 1000;
			IEnumerable<byte[]> fullParts = arrayToSend.Split(amountBytesForChunk);

			int chunkNumber = 1;
			int jobStatus = (int)SyncJobStatus.Saving;
			int count = 1;
			foreach (byte[] chunk in fullParts)
			{
				// Numbering starts at 1 and gives the chunk number in the URL and the numbers the
				// server later reports as missing.
				_chunksList.Add(new KeyValuePair<int, byte[]>(count, chunk));
				count++;
			}

			_totalChunks = _chunksList.Count;
			_logger!.Info($"For job {CurrentExecutingJobName} defined chunks count to send: {_totalChunks}");

			var parallelism = SyncJobHelper.GetCountThreadsUpload(confObj, _logger);
			var options = new ParallelOptions { MaxDegreeOfParallelism = parallelism };
			// Saving is posted after _totalChunks is set, so the server receives the chunk total
			// before any chunk arrives.
			await UpdateJobStatus(sjData, lcConfig, confObj, SyncJobStatus.Saving, true);
			
			string sent = string.Empty;
            await Parallel.ForEachAsync(_chunksList, options, async (chunkObj, ct) =>
			{
				var v = await SendOneChunk(chunkObj.Key, chunkObj.Value, lcConfig, confObj, sjData);
                sent += v;
                // Counts processed chunks; with 4 chunks chunkNumber ends at 5 and ChunksCount is
                // 4.
                Interlocked.Increment(ref chunkNumber);
            });
			_logger!.Info($"For job {CurrentExecutingJobName}: finished sending ScanResult by byte chunks; last chunks sent: {sent}");
			SendScanResult scanResult = new SendScanResult()
			{
				Status = (SyncJobStatus)jobStatus,
				ChunksCount = chunkNumber - 1,
			};
			return scanResult;
		}

		/// <summary>
		/// Posts sjData to the reset path for this agent and sync definition, using the same retry
		/// pattern as the other requests; it returns the last response, or null when needRequest is
		/// false.
		/// </summary>
		public async Task<HttpResponseMessage?> ResetSyncNowRequest(SyncJobData sjData, LdapAgentConfig lcConfig,
			AgentConfigApp confObj, bool needRequest)
		{
			HttpResponseMessage? resultReset = null;
			
			if (needRequest)
			{
				var countAttempts = Convert.ToInt32(confObj.CountAttempts);
				for (int i = 0; i < countAttempts; i++)
				{
					// This path uses the placeholder "{syncdefId}" with a lowercase d, and Replace
					// is case-sensitive, so the configured path must use the same spelling.
					var postApiPath = confObj.PostApiResetSyncNowPath.Replace("{agentId}", lcConfig.AgentId.ToString()).Replace("{syncdefId}", sjData.SyncDefId.ToString());

					resultReset = await _httpHelper.PostHttpObject(lcConfig, postApiPath, sjData, _jwt, confObj);
					if (resultReset.StatusCode == HttpStatusCode.Unauthorized)
					{
						var newJwt = await _httpHelper.ReNewJwt(lcConfig, confObj, _jwt, _logger);
						resultReset = await _httpHelper.PostHttpObject(lcConfig, postApiPath, sjData, newJwt, confObj);
					}
					
					if (resultReset.IsSuccessStatusCode)
					{
						var content = await resultReset.Content.ReadAsStringAsync();
						var msg = "Ldap Service returned 'HasError' while Resetting SyncNow for job " + CurrentExecutingJobName + ": ";
						if (AgentHelper.IfHasError(content, msg, _logger))
						{
							_hasError = true;
							_errorMessage = msg;
							break;
						}

						_hasError = false;
						break;
					}

					_errorMessage = "Error from Server while Resetting SyncNow for job " + CurrentExecutingJobName + " to POST api/agent/{agentId}/syncdef/{syncdefId}: " + resultReset.StatusCode.ToString() + "; " +
					                resultReset.ReasonPhrase;
					_logger!.Error(_errorMessage);
					_hasError = true;
					await Task.Delay(JobsConstants.ReSendDelay);
				}
			}

			_logger!.Info($"ResetSyncNowRequest for job {CurrentExecutingJobName} exited with _hasError = {_hasError}");
			return resultReset;
		}
	}
}
