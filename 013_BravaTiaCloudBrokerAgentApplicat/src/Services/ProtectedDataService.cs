/*
 * Reads, writes and deletes a file of protected credential entries stored as JSON, whose path
 * comes from the CLOUDBROKERAGENTPROTECTED environment variable. Each public method takes the same
 * process-wide semaphore for up to 30 seconds, so the file and the length record kept through
 * IPersistorService change together. Writes store the length returned by ProtectedDataRule, reads
 * pass that stored length back to it, and delete resets it to 0. Most read failures yield an empty
 * list rather than an exception.
 */
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Services;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Utils;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BravaTia.CloudBrokerAgent.Application.Services
{
    public class ProtectedDataService : IProtectedDataService
    {
        private readonly IPersistorService _persistorService;
        private readonly ILogger<ProtectedDataService> _logger;
        /// <summary>
        /// Read on every call to GetProtectedPath, so a changed value takes effect without a
        /// restart.
        /// </summary>
        private const string ProtectedPathEnvVar = "CLOUDBROKERAGENTPROTECTED";

        // Semaphore to ensure only one operation accesses the file at a time
        private static readonly SemaphoreSlim _fileLock = new SemaphoreSlim(1, 1);

        public ProtectedDataService(
            IPersistorService persistorService, 
            ILogger<ProtectedDataService> logger)
        {
            _persistorService = persistorService;
            _logger = logger;
        }

        /// <summary>
        /// Returns an empty list when the file is missing, no length record exists, the stored
        /// length is 0, the read fails, or the JSON does not deserialize. A lock timeout, a
        /// cancellation or a missing environment variable throw instead.
        /// </summary>
        public async Task<List<ProtectedCredentialData>> GetProtectedDataAsync(CancellationToken cancellationToken = default)
        {
            // The wait sits before the try so that the finally releases only a lock actually
            // taken; a cancelled token makes WaitAsync throw OperationCanceledException instead of
            // returning false.
            if (!await _fileLock.WaitAsync(TimeSpan.FromSeconds(30), cancellationToken))
            {
                _logger.LogError("Failed to acquire file lock within timeout for reading protected data");
                throw new InvalidOperationException("Unable to access protected data file - timeout waiting for lock");
            }

            try
            {
                _logger.LogDebug("File lock acquired for reading protected data");

                // Throws inside the try if the variable is unset, so the finally still releases
                // the lock.
                string protectedPath = GetProtectedPath();

                if (!File.Exists(protectedPath))
                {
                    _logger.LogInformation("Protected data file does not exist at path: {Path}", protectedPath);
                    return new List<ProtectedCredentialData>();
                }

                var lengthDataList = _persistorService.GetProtectedDataLenght();
                if (!lengthDataList.Any())
                {
                    _logger.LogWarning("No protected data lengths found in storage");
                    return new List<ProtectedCredentialData>();
                }

                // Only the first length record is used; any further records are ignored.
                var lengthData = lengthDataList.First();

                var protectedLength = lengthData.CredentialsDataLenght;

                // Zero is the value DeleteProtectedDataFileAsync stores, and reading is skipped
                // for it.
                if (protectedLength == 0)
                {
                    _logger.LogInformation("Protected data length is 0, returning empty list");
                    return new List<ProtectedCredentialData>();
                }

                _logger.LogDebug("Reading protected data with length: {Length} from path: {Path}", protectedLength, protectedPath);

                // The length stored by the last successful write is handed back here with the
                // path; the two stay paired because both change only while the lock is held.
                var (success, result) = ProtectedDataRule.ReadProtectedData(protectedPath, protectedLength);

                if (!success)
                {
                    _logger.LogWarning("Failed to read protected data from file: {Path}", protectedPath);
                    return new List<ProtectedCredentialData>();
                }

                try
                {
                    var protectedDataEntries = JsonConvert.DeserializeObject<List<ProtectedCredentialData>>(result);
                    var entryCount = protectedDataEntries?.Count ?? 0;
                    _logger.LogDebug("Successfully deserialized {Count} protected credential entries", entryCount);
                    // A JSON literal null deserializes to null and is turned into an empty list
                    // here.
                    return protectedDataEntries ?? new List<ProtectedCredentialData>();
                }
                catch (JsonException ex)
                {
                    _logger.LogError(ex, "Failed to deserialize protected data from file: {Path}", protectedPath);
                    return new List<ProtectedCredentialData>();
                }
            }
            finally
            {
                _fileLock.Release();
                _logger.LogDebug("File lock released after reading protected data");
            }
        }

        /// <summary>
        /// Returns the success flag from ProtectedDataRule; the length record is updated only on
        /// success, so a failed write leaves the previous length in place.
        /// </summary>
        public async Task<bool> WriteProtectedDataAsync(List<ProtectedCredentialData> protectedCredentialDatas, CancellationToken cancellationToken = default)
        {
            if (!await _fileLock.WaitAsync(TimeSpan.FromSeconds(30), cancellationToken))
            {
                _logger.LogError("Failed to acquire file lock within timeout for writing protected data");
                throw new InvalidOperationException("Unable to access protected data file - timeout waiting for lock");
            }

            try
            {
                _logger.LogDebug("File lock acquired for writing protected data");

                string protectedPath = GetProtectedPath();
                // A null list throws here before anything is written, and the finally still
                // releases the lock.
                _logger.LogDebug("Serializing {Count} protected credential entries", protectedCredentialDatas.Count);
                var jsonData = JsonConvert.SerializeObject(protectedCredentialDatas);

                _logger.LogDebug("Writing protected data to file: {Path}", protectedPath);
                var (success, dataLength) = ProtectedDataRule.WriteProtectedData(jsonData, protectedPath);

                // The length is stored after the file write, so it always describes the content
                // just written.
                if (success)
                {
                    _logger.LogDebug("Protected data written successfully with length: {Length}", dataLength);
                    
                    // Always update the data length, even for empty data
                    _persistorService.AddUpdateProtectedDataLenght(new ProtectedDataLenght { CredentialsDataLenght = dataLength });
                }
                else
                {
                    _logger.LogError("Failed to write protected data to file: {Path}", protectedPath);
                }

                return success;
            }
            finally
            {
                _fileLock.Release();
                _logger.LogDebug("File lock released after writing protected data");
            }
        }
       
        /// <summary>
        /// Deletes the file, then stores a length of 0, so a later read returns an empty list
        /// through the missing-file or zero-length check.
        /// </summary>
        public async Task DeleteProtectedDataFileAsync(CancellationToken cancellationToken = default)
        {
            if (!await _fileLock.WaitAsync(TimeSpan.FromSeconds(30), cancellationToken))
            {
                _logger.LogError("Failed to acquire file lock within timeout for deleting protected data file");
                throw new InvalidOperationException("Unable to access protected data file - timeout waiting for lock");
            }

            try
            {
                _logger.LogDebug("File lock acquired for deleting protected data file");
                _logger.LogInformation("Deleting entire protected data file");

                string protectedPath = GetProtectedPath();
                
                // Delete the entire file permanently
                ProtectedDataRule.DeleteProtectedData(protectedPath);

                // Reset the data length to 0
                _persistorService.AddUpdateProtectedDataLenght(new ProtectedDataLenght { CredentialsDataLenght = 0 });
                _logger.LogDebug("Reset protected data length metadata to 0");
            }
            finally
            {
                _fileLock.Release();
                _logger.LogDebug("File lock released after deleting protected data file");
            }
        }

        private string GetProtectedPath()
        {
            string protectedPath = Environment.GetEnvironmentVariable(ProtectedPathEnvVar);
            
            // Null, empty and whitespace-only values are all rejected.
            if (string.IsNullOrWhiteSpace(protectedPath))
            {
                _logger.LogError("Environment variable '{EnvVar}' is not set", ProtectedPathEnvVar);
                throw new InvalidOperationException($"Environment variable '{ProtectedPathEnvVar}' is not set");
            }
            
            return protectedPath;
        }
    }
}
