/*
 * Stores a job's scan results as numbered chunks and answers which chunks are present. Reads go
 * through GetScanResultDataAsync, which loads a job's rows sorted ascending by ChunkNumber; the
 * count and missing-chunk queries are computed in memory from that list. Deletion goes by table
 * and column name with a job id rather than through loaded objects.
 */
using Microsoft.Extensions.Logging;
using BravaTia.Ldap.Dal.Infrastructure;
using BravaTia.Ldap.Models.Class;
using BravaTia.Ldap.Models.Enum;
using BravaTia.Ldap.Models.Interface.Dal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BravaTia.Ldap.Dal.DataAccess
{
    public class DalScanResult : DalBase, IDalScanResult
    {
        public DalScanResult(ILogger<DalScanResult> logger, SessionFactoryBuilder applicationSession) : base(logger, applicationSession)
        {
        }

        public async Task SaveScanResultAsync(ScanResultData data)
        {
            await InsertObjectAsync(data);
        }

        public async Task<IList<ScanResultData>> GetScanResultDataAsync(int jobId)
        {
            var condition = new List<Expression<Func<ScanResultData, bool>>>()
            {
                c => c.Job.JobId == jobId
            };

            return await GetSortedObjectListAsync(condition, x => x.ChunkNumber, OrderDir.Asc);
        }

        public async Task DeleteScanResultByJobIdAsync(int jobId)
        {
            // Deletes rows of t_scan_result whose job_id equals jobId; the returned count is
            // logged only when it is positive.
            int n = await DeleteObjectsByIdAsync(new List<int> { jobId }, "t_scan_result", "job_id");

            if (n > 0)
                Logger.LogInformation($"DeleteScanResultAsync: scan result of job {jobId} was deleted. Records number: {n}");
        }

        public async Task<int> GetScanResultChunksNumberAsync(int jobId)
        {
            var data = await GetScanResultDataAsync(jobId);
            // Counts rows, not distinct chunk numbers, so a repeated chunk is counted each time.
            return data.Count;
        }

        // detect missing chunk numbers
        public async Task<List<int>> GetMissingChunksAsync(int jobId, int totalChunks)
        {
            var scanResults = await GetScanResultDataAsync(jobId);

            List<int> savedChunks = scanResults.Select(x => x.ChunkNumber).ToList();
            // Example: totalChunks 5 with saved chunks {1, 2, 4} gives [3, 5]; saved numbers
            // outside 1..totalChunks are ignored, 0 gives an empty list, and a negative value
            // makes Enumerable.Range throw ArgumentOutOfRangeException.
            return Enumerable.Range(1, totalChunks).Except(savedChunks).ToList();
        }

        public async Task<bool> ChunkAlreadyExists(int jobId, int chunkNumber)
        {
            var conditions = new List<Expression<Func<ScanResultData, bool>>>()
            {
                c => c.Job.JobId == jobId,
                c => c.ChunkNumber == chunkNumber
            };

            var result = await GetObjectsListAsync(conditions);
            // The null check keeps a null list result from throwing and treats it as not existing.
            return result != null && result.Count > 0;
        }
    }
}
