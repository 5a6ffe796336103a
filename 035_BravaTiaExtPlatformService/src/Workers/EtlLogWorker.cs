/*
 * Decides whether an ETL run failed to reach its database. It waits for that run's log file, reads
 * the file with retries while it may still be locked, and searches its lines for known
 * connection-error phrases. The sync id passed to CheckDbConnectionErrorAsync is kept in a field
 * because the log path is built from it, so it must be set before either wait helper runs. A call
 * can block for the configured creation delay, an extra settle wait and up to five read retries.
 */
using Microsoft.Extensions.Options;
using BravaTia.ExtPlatformService.Common;
using BravaTia.ExtPlatformService.Common.Configuration;
using BravaTia.ExtPlatformService.Models;
using BravaTia.ExtPlatformService.Models.Configuration;
using BravaTia.ExtPlatformService.Models.Interface;
using BravaTia.ExtPlatformService.Models.Request;
using BravaTia.ExtPlatformService.Models.Response;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BravaTia.ExtPlatformService.Workers
{
    public class EtlLogWorker : BaseWorker, IEtlLogWorker
    {
        private readonly IWritableOptions<ExtPlatformServiceConfig> _writableConfig;
        /// <summary>
        /// Read by EtlLogFilePath; the value set by the latest check is the one used.
        /// </summary>
        private int _syncId;

        /// <summary>
        /// Lower-case phrases, matched as substrings of each lower-cased log line.
        /// </summary>
        private readonly string[] _dbErrors =
        {
            "cannot connect to database", 
            "db connection failed"
        };

        public EtlLogWorker(IWritableOptions<ExtPlatformServiceConfig> writableConfig)
        {
            _writableConfig = writableConfig;
        }

        public async Task<bool> CheckDbConnectionErrorAsync(int syncId)
        { 
            _syncId = syncId;
            
            try
            {
                // Returns when the file appears or the configured delay runs out, without saying
                // which; the existence check that follows decides.
                await WaitForEtlLogToBeCreated();
                if (!File.Exists(EtlLogFilePath))
                {
                    Log.ForContext<EtlLogWorker>().Error("ETL log file [{0}] does not exist", EtlLogFilePath);
                    throw new Exception("Log file does not exist");
                }        


                var lines = await WaitForEtlLogToBeUnlockedAndReadContent();
                if (lines == null)
                {
                    Log.ForContext<EtlLogWorker>().Error("Was not able to open ETL log file [{0}]", EtlLogFilePath);
                    throw new IOException($"{EtlLogFilePath} is being used by another process");
                }

                // Returns true on the first matching line; for example, a line reading "ERROR:
                // Cannot Connect To Database" matches once lower-cased.
                if (lines.Any(line => _dbErrors.Any(dbError => line.ToLower().Contains(dbError))))
                    return true;
            }
            catch (Exception e)
            {
                Log.ForContext<EtlLogWorker>()
                    .Error("EtlLogWorker::HasDbConnectionErrorAsync error parse ETL log file. " +
                           $"EtlLogFilePath={EtlLogFilePath}, message={e.Message}");
                // Logged and rethrown, so callers see the failure rather than a false result.
                throw;
            }

            return false;
        }

        private async Task<string[]> WaitForEtlLogToBeUnlockedAndReadContent()
        {
            string[] lines = null;
            // Up to five attempts with 3 seconds between them. If all five fail with IOException,
            // lines stays null after about 15 seconds of waiting, and the caller treats that as a
            // locked file. Other exception types are not caught here.
            for (int i = 1; i <= 5; i++)
            {
                try
                {
                    lines = await File.ReadAllLinesAsync(EtlLogFilePath);
                    break;
                }
                catch (IOException e) when (i <= 5)
                {
                    Log.ForContext<EtlLogWorker>().Information("ETL log file [{0}] can't be opened for reading. Error message: {1}. Trial no: {2} out of: {3}", 
                        EtlLogFilePath, e.Message, i, 5);

                    await Task.Delay(3 * 1000);
                }
            }

            return lines;
        }

        private async Task WaitForEtlLogToBeCreated()
        {
            // Configured seconds converted to milliseconds; for example, 30 gives 30000, allowing
            // checks at 10, 20 and 30 seconds. A value of 0 or less skips the loop and does not
            // wait at all.
            var delayTime = _writableConfig.Value.EtlLogFileReadDelaySec * 1000;
            Log.ForContext<EtlLogWorker>().Information("Waiting for ETL log: [{0}] to be created up to: {1} milliseconds ",
                 EtlLogFilePath, delayTime);

            var actualDelay = 0;
            while (actualDelay < delayTime)
            {
                // Each check is preceded by a 10-second wait, so even a file that already exists
                // is seen only after 10 seconds.
                await Task.Delay(10 * 1000);
                if (File.Exists(EtlLogFilePath))
                {
                    Log.ForContext<EtlLogWorker>().Information("ETL log created");
                    await Task.Delay(10 * 1000); //during creation of the file the process can be still using it
                    break;
                }

                actualDelay += 10* 1000;
                Log.ForContext<EtlLogWorker>().Information("After: {0} milliseconds, log: [{1}] still not created", 
                    actualDelay, EtlLogFilePath);
            }
        }

        /// <summary>
        /// Builds the path "&lt;configured folder&gt;/ETL_Exec_&lt;syncId&gt;.log"; for example,
        /// sync 42 gives ETL_Exec_42.log.
        /// </summary>
        private string EtlLogFilePath => Path.Combine(_writableConfig.Value.EtlLogFilePath, $"ETL_Exec_{_syncId}.log");
    }
}
