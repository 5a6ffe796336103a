/*
 * Keeps the agent's list of sync jobs in the shared cache under one fixed key and logs each save.
 * Reads return the cached list itself, or a fresh empty list when nothing is stored. A save logs
 * the list and then writes the caller's list to the cache. The full JSON dump, with credentials
 * blanked, is logged at most once per 15 minutes, tracked through a second cache entry; saves in
 * between log only job names.
 */
using Newtonsoft.Json;
using NLog;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.Agent.Models
{
    public class AgentCacheWorker
    {
        static string syncDefDataKey = "syncDefDataKey";

        public static List<SyncJobDataExt> GetSyncJobData()
        {
            var gotValue = CacheHelper.GetObjectFromCache(syncDefDataKey);
            if (gotValue != null)
            {
                return (List<SyncJobDataExt>)gotValue;                
            }
            else
            {
                // This empty list is not stored, so adding to it leaves the cache unchanged until
                // SaveSyncJobData is called.
                return new List<SyncJobDataExt>();
            }
        }

        public static void SaveSyncJobData(List<SyncJobDataExt> scList, Logger logger)
        {
            const int minutesDelayForLogging = 15;

            if (scList == null)
            {
                logger.Warn("SyncJobDataExt list is empty in SaveSyncJobData");
                return;
            }

            var scListForLog = new List<SyncJobDataExt>(scList.Count);
            var scListForWork = scList.DeepCloneEx<List<SyncJobDataExt>>();

            //-------- for path API in Log Module (reduce size of Json)
            var logLastTime = (DateTime?)CacheHelper.GetObjectFromCache("FullSyncsLogLastTime");
            if (logLastTime == null)
            {
                logger.Info("Value FullSyncsLogLastTime from Cache has wrong format or is empty. SaveSyncJobData will continue anyway");
            }

            // Example: with the last full dump at 10:00, a save at 10:10 logs only names. A save
            // at 10:16 logs the full JSON and moves the mark to 10:16. A missing mark always
            // forces the full dump.
            if ((logLastTime == null) || (DateTime.Now > logLastTime.Value.AddMinutes(minutesDelayForLogging)))
            {
                scListForWork.ForEach(item =>
                {
                    var sCopy = new SyncJobDataExt()
                    {
                        AgentId = item.AgentId,
                        CycleNumber = item.CycleNumber,
                        IsSyncNowJob = item.IsSyncNowJob,

                        EntityId = item.EntityId,
                        JobId = item.JobId,
                        EntityLdapUniqueId = item.EntityLdapUniqueId,

                        JobName = item.JobName,
                        Status = item.Status,

                        SyncDefinition = item.SyncDefinition,
                    };

                    // SyncDefinition here is the object held by the scListForWork item, so this
                    // blanking writes into what DeepCloneEx returned rather than into scList's
                    // items directly. The logged JSON then carries no domain user name, password
                    // or agent.
                    if (sCopy.SyncDefinition != null)
                    {
                        sCopy.SyncDefinition.Domain.UserName = string.Empty;
                        sCopy.SyncDefinition.Domain.Password = string.Empty;
                        sCopy.SyncDefinition.Agent = null;
                    }

                    scListForLog.Add(sCopy);
                });

                var jsonForLog = SerializeWorker.SerializeJsonConf(scListForLog);

                logger.Debug("Saving JobsDataJson to memory... Value for saving is: " + jsonForLog);

                CacheHelper.SaveObjectToCache("FullSyncsLogLastTime", DateTime.Now);
            }
            else
            {
                var scListStr = String.Join("; ", scListForWork.Select(p => p.JobName));

                logger.Info("------- Saving JobsDataJson to memory... Value for saving is: " + scListStr + " -------");
            }
            //--------

            CacheHelper.SaveObjectToCache(syncDefDataKey, scList);
        }
    }
}
