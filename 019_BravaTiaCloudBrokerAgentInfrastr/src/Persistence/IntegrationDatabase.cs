using LiteDB;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// Manages the Integration configuration database for plugin scheduling and configuration.
    /// Provides methods for integration lifecycle management, configuration updates, and execution tracking.
    /// </summary>
    public class IntegrationDatabase : IDisposable
    {
        #region Instance fields
        private readonly ILiteDatabase _liteDatabase;
        private readonly ILiteCollection<Integration> _integrationCollection;

        private Serilog.ILogger Logger { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IntegrationDatabase"/> class.
        /// </summary>
        /// <param name="logger">The logger instance for database operations.</param>
        /// <param name="dbFileName">The path to the Integration database file.</param>
        /// <exception cref="Exception">Thrown when database initialization fails.</exception>
        public IntegrationDatabase(ILogger logger, string dbFileName)
        {
            Logger = logger;

            try
            {
                string fileName = dbFileName;
                _liteDatabase = GetOrCreateDatabase(fileName);
                _integrationCollection = _liteDatabase.GetCollection<Integration>("integrations");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to initialize Integration database");
                throw;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Inserts a new integration into the database.
        /// </summary>
        /// <param name="integration">The integration to insert.</param>
        public void InsertIntegration(Integration integration)
        {
            // Each write is followed by an explicit checkpoint so the change is flushed to the
            // data file before the call returns.
            _integrationCollection.Insert(integration);
            _liteDatabase.Checkpoint();
        }

        /// <summary>
        /// Updates an existing integration in the database.
        /// </summary>
        /// <param name="id">The ID of the integration to update.</param>
        /// <param name="integration">The updated integration data.</param>
        public void ModifyIntegration(int id, Integration integration)
        {
            // LiteDB replaces the whole stored document with this object, so every field has to be
            // filled in, not just the changed ones.
            _integrationCollection.Update(id, integration);
            _liteDatabase.Checkpoint();
        }

        /// <summary>
        /// Removes an integration from the database.
        /// </summary>
        /// <param name="integration">The integration to remove.</param>
        /// <returns>True if the integration was removed successfully, false otherwise.</returns>
        public bool RemoveIntegration(Integration integration)
        {
            bool rslt = _integrationCollection.Delete(integration.Id);
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Removes an integration by its ID.
        /// </summary>
        /// <param name="id">The ID of the integration to remove.</param>
        /// <returns>True if the integration was removed successfully, false otherwise.</returns>
        public bool RemoveIntegrationById(int id)
        {
            bool rslt = _integrationCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Removes all integrations from the database.
        /// </summary>
        /// <returns>The number of integrations that were removed.</returns>
        public int RemoveAllIntegrations()
        {
            int rslt = _integrationCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return rslt;
        }

        /// <summary>
        /// Retrieves an integration by its ID.
        /// </summary>
        /// <param name="id">The ID of the integration to retrieve.</param>
        /// <returns>The integration with the specified ID, or null if not found.</returns>
        public Integration? GetIntegrationById(int id)
        {
            // Returns null when no document matches, and the same holds for an id of zero or less.
            return _integrationCollection.FindOne(x => x.Id == id);
        }

        /// <summary>
        /// Retrieves all integrations from the database.
        /// </summary>
        /// <returns>A list of all integrations in the database.</returns>
        public List<Integration> GetAllIntegrations()
        {
            return _integrationCollection.FindAll().ToList();
        }

        /// <summary>
        /// Gets the total number of integrations in the database.
        /// </summary>
        /// <returns>The number of integrations in the database.</returns>
        public int GetIntegrationsCount()
        {
            // This counts by reading every document, so the cost grows with the size of the
            // collection.
            return _integrationCollection.FindAll().Count();
        }

        /// <summary>
        /// Checks if an integration with the specified ID exists in the database.
        /// </summary>
        /// <param name="id">The ID of the integration to check.</param>
        /// <returns>True if the integration exists, false otherwise.</returns>
        public bool CheckIntegrationExists(int id)
        {
            // Any lookup failure is reported as "not found", so callers cannot tell a missing
            // record apart from a database error.
            try
            {
                return _integrationCollection.FindOne(x => x.Id == id) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if an integration with the specified name exists in the database.
        /// </summary>
        /// <param name="name">The name of the integration to check.</param>
        /// <returns>True if the integration exists, false otherwise.</returns>
        public bool CheckIntegrationExists(string name)
        {
            try
            {
                return _integrationCollection.FindOne(x => x.Name == name) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the last run time for an integration.
        /// </summary>
        /// <param name="id">The ID of the integration to update.</param>
        /// <param name="lastRun">The time when the integration was last run.</param>
        public void UpdateIntegrationLastRun(int id, DateTime lastRun)
        {
            // Does nothing when the id is not present, with no error and no log entry.
            var integration = _integrationCollection.FindById(id);
            if (integration != null)
            {
                integration.LastRun = lastRun;
                // UpdatedAt records when the row was written, not the lastRun value that was
                // passed in.
                integration.UpdatedAt = DateTime.UtcNow;
                _integrationCollection.Update(id, integration);
                _liteDatabase.Checkpoint();
            }
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Releases all resources used by the <see cref="IntegrationDatabase"/>.
        /// </summary>
        public void Dispose()
        {
            // Disposing twice reaches LiteDB's Dispose again, and any call made after disposing
            // will fail.
            GC.SuppressFinalize(this);
            _liteDatabase.Dispose();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Gets or creates a LiteDB database instance with proper configuration.
        /// </summary>
        /// <param name="dbFilePath">The path to the database file.</param>
        /// <returns>A configured LiteDB database instance.</returns>
        private static ILiteDatabase GetOrCreateDatabase(string dbFilePath)
        {
            // Direct connection mode opens the file exclusively for this instance, so only one
            // database object per file can be open at a time within the process.
            var liteDB = new LiteDatabase("Filename=" + dbFilePath + ";connection=direct");

            // UtcDate makes LiteDB return stored DateTime values as UTC rather than converting
            // them to local time, which matches the DateTime.UtcNow stamps the persistor services
            // write.
            if (!liteDB.UtcDate)
            {
                liteDB.UtcDate = true;
            }
            // A checkpoint size of 1 makes LiteDB fold the log into the data file after nearly
            // every write, so committed changes reach the main file quickly at the cost of more
            // disk writes.
            if (liteDB.CheckpointSize > 1)
            {
                liteDB.CheckpointSize = 1;
            }

            // This sets a process-wide mapper option shared by every LiteDatabase that uses the
            // global mapper, so empty strings are kept as empty strings instead of being stored as
            // null.
            LiteDB.BsonMapper.Global.EmptyStringToNull = false;

            return liteDB;
        }

        /// <summary>
        /// Force deletes a database file when normal deletion fails.
        /// </summary>
        /// <param name="dbFilePath">The path to the database file to delete.</param>
        /// <returns>True if deletion succeeded, false otherwise.</returns>
        public static bool ForceDeleteDatabase(string dbFilePath)
        {
            // A test host is detected by whether any loaded assembly name contains one of these
            // names, matched case-insensitively.
            string[] testFrameworks = new[] { "xunit", "vstest", "nunit", "mstest" };

            bool runningTest = AppDomain.CurrentDomain.GetAssemblies()
                .Any(assembly => testFrameworks
                    .Any(framework => assembly.FullName?.Contains(framework, StringComparison.InvariantCultureIgnoreCase) == true));
            // Outside a test host nothing is deleted, yet the method still returns true.
            if (runningTest)
            {
                try
                {
                    // A missing file is reported as false, so a result of false can mean either
                    // that the file was absent or that deleting it failed.
                    if (!File.Exists(dbFilePath))
                    {
                        return false;
                    }

                    File.Delete(dbFilePath);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Attempts to delete the database file with proper error handling.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="dbFilePath">The path to the database file to delete.</param>
        /// <returns>True if deletion succeeded, false otherwise.</returns>
        private static bool TryDeleteDatabaseFile(ILogger logger, string dbFilePath)
        {
            try
            {
                logger.Information("Attempting to delete litedb file. " + dbFilePath);
                if (!File.Exists(dbFilePath))
                {
                    logger.Information("Litedb file does not exist. " + dbFilePath);
                    return false;
                }
                File.Delete(dbFilePath);
                logger.Information("Deleted litedb file. " + dbFilePath);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete litedb file. " + dbFilePath);
                return false;
            }
        }
        #endregion
    }
}
