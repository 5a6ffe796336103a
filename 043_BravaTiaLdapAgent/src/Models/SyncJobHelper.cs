/*
 * Helpers that keep two shared records of LDAP sync jobs. One is an in-memory list of running
 * jobs, guarded by a lock, that lets one job run at a time. The other is a cached list of job
 * data, read and written as a whole through AgentCacheWorker. Each cache write loads the full
 * list, adds an entry or changes entries matched by job name and sync-now flag, then saves the
 * full list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NLog;
using BravaTia.Ldap.Models.Config;
using BravaTia.Ldap.Models.SyncDefinition;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;

namespace BravaTia.Ldap.Agent.Models
{
    public class SyncJobHelper
    {
        /// <summary>
        /// Copies the cached job fields into a fresh record whose status is always Started. JobId
        /// is kept only for a sync-now run and is 0 otherwise, e.g. a cached JobId of 42 becomes 0
        /// when considerSyncNow is false.
        /// </summary>
        public static SyncJobData PrepareSyncJobData(SyncJobDataExt sjDataExt, Boolean considerSyncNow)
        {
            SyncJobData sjd = new SyncJobData();
            sjd.AgentId = sjDataExt.AgentId;
            sjd.JobFinishDate = sjDataExt.JobFinishDate;
            sjd.JobStartDate = sjDataExt.JobStartDate;
            sjd.JobId = considerSyncNow ? sjDataExt.JobId : 0;
            sjd.Status = SyncJobStatus.Started;
            sjd.SyncDefData = sjDataExt.SyncDefinition;
            sjd.EntityId = sjDataExt.EntityId;
            sjd.EntityLdapUniqueId = sjDataExt.EntityLdapUniqueId;
            return sjd;
        }

        /// <summary>
        /// Clamps the configured upload thread count to the range 1 to 20 and logs a warning when
        /// it changes the value, e.g. 0 becomes 1 and 35 becomes 20. If the conversion throws, 5 is
        /// used instead.
        /// </summary>
        public static int GetCountThreadsUpload(AgentConfigApp confObj, Logger logger)
        {            
            int countThreadsUpload;
            try
            {
                int minLimitValue = 1;
                int maxLimitValue = 20; // Max count of uploading threads
                countThreadsUpload = Convert.ToInt32(confObj.EntitiesUploadMaxThreads);

                if (countThreadsUpload < minLimitValue)
                {
                    string increaseThreadsResult = $"Property {nameof(confObj.EntitiesUploadMaxThreads)} had value < {minLimitValue}, it has been changed to {minLimitValue}";
                    logger.Warn(increaseThreadsResult);
                    countThreadsUpload = minLimitValue;
                }

                if (countThreadsUpload > maxLimitValue)
                {
                    string increaseThreadsResult = $"Property {nameof(confObj.EntitiesUploadMaxThreads)} had value > {maxLimitValue}, it has been changed to {maxLimitValue}";
                    logger.Warn(increaseThreadsResult);
                    countThreadsUpload = maxLimitValue;
                }
            }
            catch (Exception e)
            {
                int defaultValueThreadsUpload = 5;
                logger.Error(e, $"Error in method GetCountThreadsUpload. Count of uploading threads will be set on default value: {defaultValueThreadsUpload}");
                countThreadsUpload = defaultValueThreadsUpload;
            }
            return countThreadsUpload;
        }

        public static bool IsOtherLdapJobExecuting(string currentExecutingJobName, string localGuid)
        {
            int countOtherJobs;
            // A C# lock is reentrant, so this also works when UpdateCurrentlyExecutingInList calls
            // it while already holding the same lock.
            lock (Program.CurrentJobsList)
                countOtherJobs = Program.CurrentJobsList.Count(s => s.CurrentlyExecuting == true && s.JobName != (currentExecutingJobName + localGuid));
            if (countOtherJobs > 0)
                return true;
            else
                return false;
        }
        public static void UpdateCurrentlyExecutingInList(bool isExecuting, string currentExecutingJobName, string localGuid)
        {
            // While another job runs, this job is not added to the list, so callers cannot use the
            // list to tell that it started. The check and the add are one step, so of jobs fired
            // together only one is listed and the others queue behind it.
            lock (Program.CurrentJobsList)
            {
                if (isExecuting && IsOtherLdapJobExecuting(currentExecutingJobName, localGuid))
                    return;
                // The key joins name and guid with no separator, and removal has to build the same
                // string to find the entry.
                CurrentJob cjob = new CurrentJob() { JobName = currentExecutingJobName + localGuid, CurrentlyExecuting = isExecuting };
                if (isExecuting)
                {
                    Program.CurrentJobsList.Add(cjob);
                }
                else
                {
                    // Stopping removes every entry with this key, whether or not the matching
                    // start call added one.
                    Program.CurrentJobsList.RemoveAll(c => c.JobName == currentExecutingJobName + localGuid);
                }
            }
        }

        public static Boolean IfSyncJobIsExecuting(SyncJobDataExt sjDataExt)
        {
            // Started, Starting, QueryData and Uploading count as running; any other status
            // returns false.
            if (sjDataExt.Status == SyncJobStatus.Started || sjDataExt.Status == SyncJobStatus.QueryData
                    || sjDataExt.Status == SyncJobStatus.Starting || sjDataExt.Status == SyncJobStatus.Uploading)
                return true;
            else
                return false;
        }

        public static SyncDef GetSyncDefForJob(SyncJobDataExt sjDataExtInit, out SyncJobDataExt sjDataExt, out List<SyncJobDataExt> sjList,
            string currentExecutingJobName, Boolean considerSyncNow)
        {
            // sjList hands the full cache back to the caller. When no entry matches both the name
            // and the sync-now flag, the caller's initial data is used.
            sjList = AgentCacheWorker.GetSyncJobData();
            sjDataExt = sjList.FirstOrDefault(s => s.JobName == currentExecutingJobName && s.IsSyncNowJob == considerSyncNow);
            if (sjDataExt == null)
                sjDataExt = sjDataExtInit;

            SyncDef syncDef = sjDataExt.SyncDefinition;

            // Slashes are escaped with a backslash except for eDirectory and Novell OpenLDAP
            // servers. The test is made on StartPath, while the regex runs on StartNodePath.
            if (!String.IsNullOrEmpty(syncDef.StartPath) && syncDef.StartPath.Contains("/") &&
                    syncDef.Domain.Type != LdapServerType.eDirectoryAgent &&
                    syncDef.Domain.Type != LdapServerType.NovellOpenLdap)
            {
                // The greedy pattern spans from the first OU= to the last comma, e.g.
                // OU=a/b,DC=x,DC=y matches OU=a/b,DC=x, which becomes OU=a\/b,DC=x, after
                // escaping.
                string tmpPath = Regex.Match(syncDef.StartNodePath, @"(OU=(.*),)").Value;
                string tmpPathReplace = (!String.IsNullOrEmpty(tmpPath)) ? tmpPath.Replace("/", "\\/") : tmpPath;
                // An empty match is skipped, since Replace throws on an empty old value; this line
                // only runs when there is an OU= part followed by a comma.
                if (!String.IsNullOrEmpty(tmpPath))
                    syncDef.StartNodePath = syncDef.StartNodePath.Replace(tmpPath, tmpPathReplace);
                // StartPath is escaped as a whole, e.g. a/b becomes a\/b.
                syncDef.StartPath = syncDef.StartPath.Replace("/", "\\/");
            }

            return syncDef;
        }

        /// <summary>
        /// Appends a new cache entry without looking for an existing one, so calling this twice for
        /// a job leaves two entries.
        /// </summary>
        public static void SaveJobInfo(SyncJobData syncJobData, SyncDef syncDef, string currentExecutingJobName, Logger logger)
        {
            SyncJobDataExt sjDataExt = new SyncJobDataExt()
            {
                AgentId = syncJobData.AgentId,
                JobFinishDate = syncJobData.JobFinishDate,
                JobId = syncJobData.JobId,
                JobStartDate = syncJobData.JobStartDate,
                Status = syncJobData.Status,
                SyncDefData = syncJobData.SyncDefData,

                JobName = currentExecutingJobName,
                SyncDefinition = syncDef,
                EntityId = syncJobData.EntityId,
                EntityLdapUniqueId = syncJobData.EntityLdapUniqueId
            };
            List<SyncJobDataExt> sjList = AgentCacheWorker.GetSyncJobData();
            sjList.Add(sjDataExt);
            AgentCacheWorker.SaveSyncJobData(sjList, logger);
        }

        public static void UpdateJobInfo(SyncJobData syncJobData, SyncDef syncDef, string currentExecutingJobName, Boolean considerSyncNow, Logger logger)
        {
            List<SyncJobDataExt> sjList = AgentCacheWorker.GetSyncJobData();
            // The matched objects are the same instances held in sjList, so the field updates land
            // in the list that gets saved.
            List<SyncJobDataExt> sjObjects = sjList.Where(s => s.JobName == currentExecutingJobName && s.IsSyncNowJob == considerSyncNow).ToList();
            foreach (SyncJobDataExt sjObj in sjObjects)
            {
                sjObj.AgentId = syncJobData.AgentId;
                sjObj.JobFinishDate = syncJobData.JobFinishDate;
                sjObj.JobId = syncJobData.JobId;
                sjObj.JobStartDate = syncJobData.JobStartDate;
                sjObj.Status = syncJobData.Status;
                sjObj.SyncDefinition = syncDef;
                // Removal is by name alone, so an entry with the same name but the other sync-now
                // flag is dropped too. With several matches, each pass removes the one added
                // before, and only the last one survives.
                sjList.RemoveAll(s => s.JobName == sjObj.JobName);
                sjList.Add(sjObj);
            }
            AgentCacheWorker.SaveSyncJobData(sjList, logger);
        }

        public static void UpdateJobStatusInCache(SyncJobStatus status, string currentExecutingJobName, Boolean considerSyncNow, int totalChunks, Logger logger)
        {
            List<SyncJobDataExt> sjList = AgentCacheWorker.GetSyncJobData();
            // Status and chunk count are set in place on instances shared with sjList, so saving
            // sjList persists them.
            List<SyncJobDataExt> sjObjects = sjList.Where(s => s.JobName == currentExecutingJobName && s.IsSyncNowJob == considerSyncNow).ToList();
            foreach (SyncJobDataExt sjObj in sjObjects)
            {
                sjObj.Status = status;
                sjObj.TotalChunksFromAgent = totalChunks;
            }
            AgentCacheWorker.SaveSyncJobData(sjList, logger);
        }
    }
}
