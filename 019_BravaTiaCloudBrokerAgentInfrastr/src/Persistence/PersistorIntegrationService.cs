using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Plugins;
using Serilog;
using System;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// Class that provides methods for managing integration configuration and execution tracking.
    /// </summary>
    public class PersistorIntegrationService : IPersistorIntegrationService
    {
        #region Private fields
        private Serilog.ILogger _logger;
        #endregion

        #region Constructors
        public PersistorIntegrationService(Serilog.ILogger logger)
        {
            _logger = logger;
        }
        #endregion

        #region Class Properties
        /// <summary>
        /// This is null until Initialize runs, so every member called before then throws
        /// NullReferenceException.
        /// </summary>
        public IntegrationDatabase integrationDatabase { get; set; } = null!;
        #endregion

        #region Initialization
        public void Initialize(string dbFileName)
        {
            _logger.Information("Initializing PersistorIntegrationService with database: {DbFileName}", dbFileName);
            integrationDatabase = new IntegrationDatabase(_logger, dbFileName);
        }
        #endregion


        #region Integration Methods
        /// <summary>
        /// Get integration by ID method.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <returns>Integration configuration.</returns>
        public Integration? GetIntegrationById(int id)
        {
            return integrationDatabase.GetIntegrationById(id);
        }

        /// <summary>
        /// Add new integration configuration.
        /// </summary>
        /// <param name="integration">Integration configuration to save.</param>
        public void AddIntegration(Integration integration)
        {
            // Both the On and At timestamp pairs are set to UtcNow, and each call to UtcNow is
            // separate, so the values can differ by a few ticks.
            integration.UpdatedOn = DateTime.UtcNow;
            integration.CreatedOn = DateTime.UtcNow;
            integration.UpdatedAt = DateTime.UtcNow;
            integration.CreatedAt = DateTime.UtcNow;
            integrationDatabase.InsertIntegration(integration);
        }

        /// <summary>
        /// Update integration configuration by ID.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <param name="integration">Integration configuration to save.</param>
        public void UpdateIntegrationById(int id, Integration integration)
        {
            // The update replaces the whole document, so CreatedOn and CreatedAt must be carried
            // on the incoming object or they will be lost.
            integration.UpdatedOn = DateTime.UtcNow;
            integration.UpdatedAt = DateTime.UtcNow;
            integrationDatabase.ModifyIntegration(id, integration);
        }

        /// <summary>
        /// Update integration last run time.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <param name="lastRun">Last run time.</param>
        public void UpdateIntegrationLastRun(int id, DateTime lastRun)
        {
            integrationDatabase.UpdateIntegrationLastRun(id, lastRun);
        }

        /// <summary>
        /// Delete integration configuration by ID.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <returns>Boolean if item is removed.</returns>
        public bool DeleteIntegrationById(int id)
        {
            return integrationDatabase.RemoveIntegrationById(id);
        }

        /// <summary>
        /// Delete all integration configurations.
        /// </summary>
        /// <returns>Number of integration configurations removed.</returns>
        public int DeleteAllIntegrations()
        {
            return integrationDatabase.RemoveAllIntegrations();
        }

        /// <summary>
        /// Get list of integration configurations.
        /// </summary>
        /// <returns>List that contains integration configurations.</returns>
        public List<Integration> GetAllIntegrations()
        {
            return integrationDatabase.GetAllIntegrations();
        }

        /// <summary>
        /// Check if integration configuration is present by ID.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <returns>Boolean if integration exists.</returns>
        public bool IsIntegrationPresentById(int id)
        {
            return integrationDatabase.CheckIntegrationExists(id);
        }

        /// <summary>
        /// Check if integration configuration is present by name.
        /// </summary>
        /// <param name="name">Integration name.</param>
        /// <returns>Boolean if integration exists.</returns>
        public bool IsIntegrationPresentByName(string name)
        {
            return integrationDatabase.CheckIntegrationExists(name);
        }

        /// <summary>
        /// Update integration execution count.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        public void UpdateIntegrationExecutionCount(int id)
        {
            // No counter is incremented here. Only the update timestamps change, and an unknown id
            // is silently ignored.
            Integration? integration = integrationDatabase.GetIntegrationById(id);
            if (integration != null)
            {
                integration.UpdatedOn = DateTime.UtcNow;
                integration.UpdatedAt = DateTime.UtcNow;
                integrationDatabase.ModifyIntegration(id, integration);
            }
        }

        /// <summary>
        /// Update integration error information.
        /// </summary>
        /// <param name="id">Integration ID.</param>
        /// <param name="message">Error message.</param>
        public void UpdateIntegrationError(int id, string message)
        {
            // An unknown id is ignored and nothing is logged. Otherwise the message replaces any
            // earlier LastError.
            Integration? integration = integrationDatabase.GetIntegrationById(id);
            if (integration != null)
            {
                integration.LastError = message;
                integration.UpdatedOn = DateTime.UtcNow;
                integration.UpdatedAt = DateTime.UtcNow;
                integrationDatabase.ModifyIntegration(id, integration);
            }
        }
        #endregion
    }
}
