using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using Serilog;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence
{
    /// <summary>
    /// Wraps one LiteDB file holding seven collections. Every write is followed by a checkpoint so
    /// the change reaches the data file at once, not just the log.
    /// </summary>
    public class CloudBrokerDatabase : IDisposable
    {
        private readonly ILiteDatabase _liteDatabase;

        private readonly ILiteCollection<Credential> _credentialCollection;
        private readonly ILiteCollection<CloudBrokerAgentID> _cloudBrokerCollection;
        private readonly ILiteCollection<BrokerHubReceiver> _brokerhubReceiverCollection;
        private readonly ILiteCollection<Command> _commandsCollection;
        private readonly ILiteCollection<ProtectedDataLenght> _protectedDataLenghtCollection;
        private readonly ILiteCollection<ListedTenantsData> _listedTenantsDataCollection;
        private readonly ILiteCollection<ChromeDebug> _chromeDebugCollection;
        private ILogger Logger { get; }
        public CloudBrokerDatabase(ILogger logger, string dbFileName)
        {
            Logger = logger;
            string? restoreFrom = null;
            try
            {
                var dbFilePath = dbFileName;
                _liteDatabase = GetOrCreateDatabase(dbFilePath);
                _credentialCollection = _liteDatabase.GetCollection<Credential>("credentials");
                _cloudBrokerCollection = _liteDatabase.GetCollection<CloudBrokerAgentID>("cloudbrokerAgentid");
                _brokerhubReceiverCollection = _liteDatabase.GetCollection<BrokerHubReceiver>("brokerhubreceiver");
                _commandsCollection = _liteDatabase.GetCollection<Command>("Commands");
                _protectedDataLenghtCollection = _liteDatabase.GetCollection<ProtectedDataLenght>("ProtectedDataLenght");
                _listedTenantsDataCollection = _liteDatabase.GetCollection<ListedTenantsData>("WhiteListData");
                _chromeDebugCollection = _liteDatabase.GetCollection<ChromeDebug>("chromedebug");
                // Every collection is read fully into memory before the file is dropped; these
                // lists are the only copy of the data until the reinserts below finish.
                var existingCredentials = _credentialCollection.FindAll().ToList();
                var existingCloudBrokerAgentIDs = _cloudBrokerCollection.FindAll().ToList();
                var existingBrokerHubReceivers = _brokerhubReceiverCollection.FindAll().ToList();
                var existingCommands = _commandsCollection.FindAll().ToList();
                var existingProtectedDataLenght = _protectedDataLenghtCollection.FindAll().ToList();
                var existingListedTenantsData = _listedTenantsDataCollection.FindAll().ToList();
                var existingChromeDebug = _chromeDebugCollection.FindAll().ToList();
                // Compaction runs only when both credentials and agent IDs exist; a new or partly
                // filled store is left untouched and opened as is.
                if (!existingCredentials.Any() || !existingCloudBrokerAgentIDs.Any())
                {
                    return;
                }

                // The old file is closed before deletion because a direct-mode connection keeps it
                // open; deleting first would fail and leave the copies unused.
                _liteDatabase.Dispose();

                // If the file cannot be copied aside or deleted it is reopened as is, so the rows
                // read above are discarded and the data stays in the old file uncompacted.
                var backupPath = dbFilePath + ".bak";
                if (!TryBackupDatabaseFile(logger, dbFilePath, backupPath) || !TryDeleteDatabaseFile(logger, dbFilePath))
                {
                    _liteDatabase = GetOrCreateDatabase(dbFilePath);
                    _credentialCollection = _liteDatabase.GetCollection<Credential>("credentials");
                    _cloudBrokerCollection = _liteDatabase.GetCollection<CloudBrokerAgentID>("cloudbrokerAgentid");
                    _brokerhubReceiverCollection = _liteDatabase.GetCollection<BrokerHubReceiver>("brokerhubreceiver");
                    _commandsCollection = _liteDatabase.GetCollection<Command>("Commands");
                    _protectedDataLenghtCollection = _liteDatabase.GetCollection<ProtectedDataLenght>("ProtectedDataLenght");
                    _listedTenantsDataCollection = _liteDatabase.GetCollection<ListedTenantsData>("WhiteListData");
                    _chromeDebugCollection = _liteDatabase.GetCollection<ChromeDebug>("chromedebug");
                    return;
                }
                restoreFrom = backupPath;

                // Rebuilding into a fresh file drops the free pages the old file had, which is
                // what shrinks it. Collections must be fetched again from the new instance, since
                // the earlier handles belong to the disposed one.
                _liteDatabase = GetOrCreateDatabase(dbFilePath);

                // Each collection is reinserted and checkpointed in turn; a failure partway
                // restores the old file from the copy taken before deletion.
                _credentialCollection = _liteDatabase.GetCollection<Credential>("credentials");
                // InsertBulk keeps each row's existing Id, so references between collections such
                // as CredentialId still match after the rebuild.
                _credentialCollection.InsertBulk(existingCredentials);
                _liteDatabase.Checkpoint();

                _cloudBrokerCollection = _liteDatabase.GetCollection<CloudBrokerAgentID>("cloudbrokerAgentid");
                _cloudBrokerCollection.InsertBulk(existingCloudBrokerAgentIDs);
                _liteDatabase.Checkpoint();

                _brokerhubReceiverCollection = _liteDatabase.GetCollection<BrokerHubReceiver>("brokerhubreceiver");
                _brokerhubReceiverCollection.InsertBulk(existingBrokerHubReceivers);
                _liteDatabase.Checkpoint();

                _commandsCollection = _liteDatabase.GetCollection<Command>("Commands");
                _commandsCollection.InsertBulk(existingCommands);
                _liteDatabase.Checkpoint();

                _protectedDataLenghtCollection = _liteDatabase.GetCollection<ProtectedDataLenght>("ProtectedDataLenght");
                _protectedDataLenghtCollection.InsertBulk(existingProtectedDataLenght);
                _liteDatabase.Checkpoint();

                _listedTenantsDataCollection = _liteDatabase.GetCollection<ListedTenantsData>("WhiteListData");
                _listedTenantsDataCollection.InsertBulk(existingListedTenantsData);
                _liteDatabase.Checkpoint();

                _chromeDebugCollection = _liteDatabase.GetCollection<ChromeDebug>("chromedebug");
                _chromeDebugCollection.InsertBulk(existingChromeDebug);
                _liteDatabase.Checkpoint();

                restoreFrom = null;
                try
                {
                    File.Delete(backupPath);
                }
                catch (Exception deleteEx)
                {
                    logger.Error(deleteEx, "Failed to delete litedb backup file. " + backupPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening or rebuilding is logged and rethrown, so no instance
                // exists with half-set collections.
                logger.Error(ex, "Failed to read from offline DB");
                if (restoreFrom != null)
                {
                    try
                    {
                        _liteDatabase?.Dispose();
                        File.Copy(restoreFrom, dbFileName, true);
                    }
                    catch (Exception restoreEx)
                    {
                        logger.Error(restoreEx, "Failed to restore litedb file from " + restoreFrom);
                    }
                }
                throw;
            }
        }

        private bool TryBackupDatabaseFile(ILogger logger, string dbFilePath, string backupPath)
        {
            try
            {
                File.Copy(dbFilePath, backupPath, true);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to copy litedb file. " + dbFilePath);
                return false;
            }
        }

        #region ProtectedDataLenght
        public void InsertProtectedDataLenght(ProtectedDataLenght protectedDataLenght)
        {
            _protectedDataLenghtCollection.Insert(protectedDataLenght);
            _liteDatabase.Checkpoint();
        }
        public bool RemoveProtectedDataLenght(ProtectedDataLenght protectedDataLenght)
        {
            var delete = _protectedDataLenghtCollection.Delete(protectedDataLenght.Id);
            _liteDatabase.Checkpoint();
            return delete;
        }

        public ProtectedDataLenght GetProtectedDataLenght(int id)
        {
            return _protectedDataLenghtCollection.FindOne(x => x.Id == id);
        }

        public List<ProtectedDataLenght> GetProtectedDataLengh()
        {
            return _protectedDataLenghtCollection.FindAll().ToList();
        }

        public void ModifyProtectedDataLengh(int id, ProtectedDataLenght protectedDataLenght)
        {
            _protectedDataLenghtCollection.Update(id, protectedDataLenght);
            _liteDatabase.Checkpoint();
        }
        public bool RemoveProtectedDataLenghtById(int id)
        {
            var delete = _protectedDataLenghtCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        public int RemoveALLProtectedDataLenght()
        {
            var delete = _protectedDataLenghtCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return delete;
        }
        /// <summary>
        /// Query errors are turned into false, so "absent" and "lookup failed" look the same to
        /// callers.
        /// </summary>
        public bool CheckProtectedDataLengh(int id)
        {
            try
            {
                var dbResults = _protectedDataLenghtCollection.Find(x => x.Id == id);

                var listCredential = dbResults.ToList<ProtectedDataLenght>();
                return listCredential.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }

        }


        #endregion
        #region ListedTenantsData — persistence CRUD methods (WhiteListData collection).

        public ListedTenantsData? GetListedTenantsDataById(int id)
        {
            return _listedTenantsDataCollection.FindOne(x => x.Id == id);
        }

        public ListedTenantsData? GetListedTenantsDataByCredentialId(int credentialId)
        {
            return _listedTenantsDataCollection.FindOne(x => x.CredentialId == credentialId);
        }

        public List<ListedTenantsData> GetListedTenantsData()
        {
            return _listedTenantsDataCollection.FindAll().ToList();
        }

        /// <summary>
        /// Here the id is the row Id, not the CredentialId. An unknown id is a silent no-op.
        /// </summary>
        public void UpdateAvailableTenantData(int id, IList<string> availableTenantData)
        {
            var existing = _listedTenantsDataCollection.FindById(id);
            if (existing is null)
                return; // No entity for this id — nothing to update.

            existing.AvailableTenantData = availableTenantData ?? new List<string>();
            existing.UpdatedOn = DateTime.UtcNow;
            _listedTenantsDataCollection.Update(id, existing);
            _liteDatabase.Checkpoint();
        }

        #endregion

        #region Commands
        public void InsertCommand(Command command)
        {
            _commandsCollection.Insert(command);
            _liteDatabase.Checkpoint();
        }

        public void ModifyCommand(int id, Command command)
        {
            _commandsCollection.Update(id, command);
            _liteDatabase.Checkpoint();
        }

        public bool RemoveCommand(Command command)
        {
            var delete = _commandsCollection.Delete(command.Id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        public bool RemoveCommandById(int id)
        {
            var delete = _commandsCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        public int RemoveALLCommand()
        {
            var delete = _commandsCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return delete;
        }
        public int RemoveCommandByPlugInType(int plugType)
        {
            var delete = _commandsCollection.DeleteMany(x => x.PluginType == plugType);
            _liteDatabase.Checkpoint();
            return delete;
        }
        public Command GetCommandById(int id)
        {
            return _commandsCollection.FindOne(x => x.Id == id);
        }
        public List<Command> GetCommand()
        {
            return _commandsCollection.FindAll().ToList();
        }
        public int GetNumberOfCommand()
        {
            return _commandsCollection.FindAll().Count();
        }
        public List<Command> GetCommandbyPlugIntype(int plugType)
        {
            return _commandsCollection.Find(x => x.PluginType == plugType).ToList();
        }

        #endregion

        #region Chrome Debug
        /// <summary>
        /// The debug flag is kept as a single row with Id 1. It is updated if present, otherwise
        /// created, and the stored row is read back and returned.
        /// </summary>
        public ChromeDebug ModifyChromeDebug(bool enable)
        {
            var ChromeDebugExist = GetChromeDebug();
            if (ChromeDebugExist != null)
            {
                ChromeDebugExist.DebugEnable = enable;
                ChromeDebugExist.UpdatedOn = DateTime.UtcNow;
                // The update always targets Id 1 whatever Id the found row carries, which matches
                // because the lookup also uses Id 1.
                _chromeDebugCollection.Update(1, ChromeDebugExist);
                _liteDatabase.Checkpoint();
            }
            else
            {
                ChromeDebugExist = new ChromeDebug { DebugEnable = enable, Id = 1, CreatedOn = DateTime.UtcNow, UpdatedOn = DateTime.UtcNow };
                _chromeDebugCollection.Insert(ChromeDebugExist);
                _liteDatabase.Checkpoint();
            }
            return _chromeDebugCollection.FindById(1);
        }
        public ChromeDebug GetChromeDebug()
        {
            return _chromeDebugCollection.FindOne(x => x.Id == 1);
        }
        #endregion

        #region Brokerhub Receiver
        public BrokerHubReceiver? GetBrokerHubReceiverById(int id)
        {
            return _brokerhubReceiverCollection.FindOne(x => x.Id == id);
        }
        public List<BrokerHubReceiver> GetBrokerHubReceivers()
        {
            return _brokerhubReceiverCollection.FindAll().ToList();
        }
        public bool CheckBrokerHubReceiver(int brokerhubReceiverId)
        {
            try
            {
                var dbResults = _brokerhubReceiverCollection.Find(x => x.Id == brokerhubReceiverId);
                var listBrokerHubReceiver = dbResults.ToList<BrokerHubReceiver>();
                return listBrokerHubReceiver.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A receiver matches only when ClientId, ClientSecret and Location are all equal. Any
        /// query error is reported as not found.
        /// </summary>
        public bool CheckBrokerHubReceiver(BrokerHubReceiverDto receiverDto)
        {
            try
            {
                var dbResults = _brokerhubReceiverCollection.Find(x => x.ClientId == receiverDto.ClientId && x.ClientSecret == receiverDto.ClientSecret && x.Location == receiverDto.Location);
                var listBrokerHubReceiver = dbResults.ToList<BrokerHubReceiver>();
                return listBrokerHubReceiver.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool RemoveBrokerHubReceiver(int Id)
        {
            var delete = _brokerhubReceiverCollection.Delete(Id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        /// <summary>
        /// The id generated on insert is used to read the row back, so the caller gets the stored
        /// values and not its own object.
        /// </summary>
        public BrokerHubReceiver? InsertBrokerHubReceiver(BrokerHubReceiver brokerHubReceiver)
        {
            var insert = _brokerhubReceiverCollection.Insert(brokerHubReceiver);
            _liteDatabase.Checkpoint();
            return _brokerhubReceiverCollection.FindById(insert);
        }
        public void ModifyBrokerHubReceiver(int id, BrokerHubReceiver brokerHubReceiver)
        {
            _brokerhubReceiverCollection.Update(id, brokerHubReceiver);
            _liteDatabase.Checkpoint();
        }
        public int RemoveALLBrokerHubReceiver()
        {
            var delete = _brokerhubReceiverCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return delete;
        }
        public bool RemoveBrokerHubReceiverById(int id)
        {
            var delete = _brokerhubReceiverCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        #endregion

        #region CloudBrokerAgentID
        public CloudBrokerAgentID? GetCloudBrokerAgentIDById(int id)
        {
            return _cloudBrokerCollection.FindOne(x => x.Id == id);
        }

        public List<CloudBrokerAgentID> GetCloudBrokerAgentID()
        {
            return _cloudBrokerCollection.FindAll().ToList();
        }

        public bool RemoveCloudBrokerAgentID(int Id)
        {
            var delete = _cloudBrokerCollection.Delete(Id);
            _liteDatabase.Checkpoint();
            return delete;
        }

        public void InsertCloudBrokerAgentID(CloudBrokerAgentID cloudBrokerAgentID)
        {
            _cloudBrokerCollection.Insert(cloudBrokerAgentID);
            _liteDatabase.Checkpoint();
        }

        #endregion

        #region Credential
        public void InsertCredential(Credential credential)
        {
            _credentialCollection.Insert(credential);
            _liteDatabase.Checkpoint();
        }

        public void ModifyCredential(int id, Credential credential)
        {
            _credentialCollection.Update(id, credential);
            _liteDatabase.Checkpoint();
        }
        /// <summary>
        /// FindById returns null for an unknown id, so the property set throws rather than silently
        /// skipping the update.
        /// </summary>
        public void ModifyCredentialByStatus(int id, ScanStatus status)
        {
            var credentialFound = _credentialCollection.FindById(id);
            credentialFound.ScanStatus = status;
            _credentialCollection.Update(id, credentialFound);
            _liteDatabase.Checkpoint();
        }
        /// <summary>
        /// Unknown ids fail here the same way they do in ModifyCredentialByStatus.
        /// </summary>
        public void ModifyCredentialByLAC(int id, bool statusLac)
        {
            var credentialFound = _credentialCollection.FindById(id);
            credentialFound.LACEnabled = statusLac;
            _credentialCollection.Update(id, credentialFound);
            _liteDatabase.Checkpoint();
        }
        

        public bool RemoveCredential(Credential credential)
        {
            var delete = _credentialCollection.Delete(credential.Id);
            _liteDatabase.Checkpoint();
            return delete;
        }
        public bool RemoveCredentialById(int id)
        {
            var delete = _credentialCollection.Delete(id);
            _liteDatabase.Checkpoint();
            return delete;
        }

        public int RemoveALLCredential()
        {
            var delete = _credentialCollection.DeleteAll();
            _liteDatabase.Checkpoint();
            return delete;
        }

        public int RemoveCredentialByPlugInType(int plugType)
        {
            var delete = _credentialCollection.DeleteMany(x => x.PluginType == plugType);
            _liteDatabase.Checkpoint();
            return delete;
        }

        public Credential GetCredentialById(int id)
        {
            return _credentialCollection.FindOne(x => x.Id == id);
        }

        public List<Credential> GetCredential()
        {
            return _credentialCollection.FindAll().ToList();
        }

        public int GetNumberOfCredentials()
        {
            return _credentialCollection.FindAll().Count();
        }

        public List<Credential> GetCredentialbyPlugIntype(int plugType)
        {
            return _credentialCollection.Find(x => x.PluginType == plugType).ToList();
        }
        #endregion

        #region ListedTenantsData mutation helpers

        /// Add a ListedTenantsData row, or update the AvailableTenantData of the
        /// row with the same CredentialId. Returns the persisted entity.
        public ListedTenantsData? AddListedTenantsData(ListedTenantsData listedTenantsData)
        {
            var existing = _listedTenantsDataCollection.FindOne(x => x.CredentialId == listedTenantsData.CredentialId);

            if (existing is not null)
            {
                // A null list is stored as empty, so readers never see a null AvailableTenantData
                // after this call.
                existing.AvailableTenantData = listedTenantsData.AvailableTenantData ?? new List<string>();
                existing.UpdatedOn = DateTime.UtcNow;
                _listedTenantsDataCollection.Update(existing.Id, existing);
                _liteDatabase.Checkpoint();
                return existing;
            }

            var now = DateTime.UtcNow;
            listedTenantsData.CreatedOn = now;
            listedTenantsData.UpdatedOn = now;

            var insertedId = _listedTenantsDataCollection.Insert(listedTenantsData);
            _liteDatabase.Checkpoint();

            return _listedTenantsDataCollection.FindById(insertedId);
        }

        /// Update the persisted row whose CredentialId matches; sets
        /// IsSynchronizationInProcess and replaces lists wholesale.
        public void UpdateListedTenantsDataByCredentialId(int credentialId, ListedTenantsData listedTenantsData)
        {
            var existing = _listedTenantsDataCollection.FindOne(x => x.CredentialId == credentialId);
            if (existing is null)
                return; // No entity for this credentialId — nothing to update.

            existing.IsSynchronizationInProcess = listedTenantsData.IsSynchronizationInProcess;
            existing.AvailableTenantData = listedTenantsData.AvailableTenantData ?? new List<string>();
            // Both lists are replaced together, and a null in the input clears the stored list to
            // empty instead of keeping the old values.
            existing.WhiteListedTenantData = listedTenantsData.WhiteListedTenantData ?? new List<string>();
            existing.UpdatedOn = DateTime.UtcNow;

            _listedTenantsDataCollection.Update(existing.Id, existing);
            _liteDatabase.Checkpoint();
        }

        /// Targeted update of just the WhiteListedTenantData field.
        public void UpdateWhiteListedTenantDataByCredentialId(int credentialId, IList<string>? whiteListedTenantData)
        {
            var existing = _listedTenantsDataCollection.FindOne(x => x.CredentialId == credentialId);
            if (existing is null)
                return;

            existing.WhiteListedTenantData = whiteListedTenantData ?? new List<string>();
            existing.UpdatedOn = DateTime.UtcNow;

            _listedTenantsDataCollection.Update(existing.Id, existing);
            _liteDatabase.Checkpoint();
        }

        /// Delete by CredentialId and report whether a row was actually removed.
        public bool DeleteListedTenantsDataByCredentialId(int credentialId)
        {
            // The row is found by CredentialId first because Delete needs the row Id; only the
            // first match is removed.
            var existing = _listedTenantsDataCollection.FindOne(x => x.CredentialId == credentialId);
            if (existing is null)
                return false;

            var deleted = _listedTenantsDataCollection.Delete(existing.Id);
            _liteDatabase.Checkpoint();
            return deleted;
        }

        #endregion
        /// <summary>
        /// Finalization is suppressed although there is no finalizer; disposing releases the
        /// direct-mode file handle.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);

            _liteDatabase.Dispose();
        }

        private ILiteDatabase GetOrCreateDatabase(string dbFilePath)
        {
            // Direct connection mode keeps the file open for the life of this instance, so only
            // one instance per file should be alive at a time.
            var _database = new LiteDatabase($"Filename={dbFilePath};connection=direct");
            // Dates are read back as UTC to match the DateTime.UtcNow stamps written by the update
            // methods.
            if (!_database.UtcDate)
            {
                _database.UtcDate = true;
            }
            // A checkpoint size of 1 makes LiteDB flush its log after almost every write, which
            // works with the explicit Checkpoint calls to keep the data file current.
            if (_database.CheckpointSize > 1)
            {
                _database.CheckpointSize = 1;
            }
            // This sets the process-wide mapper, so empty strings are stored as empty rather than
            // null for every LiteDB user in the process, not just this file.
            BsonMapper.Global.EmptyStringToNull = false;
            return _database;
        }

        /// <summary>
        /// Deletes only when a test framework assembly is loaded. Outside tests it returns true
        /// without touching the file, so callers cannot use the result to tell whether anything was
        /// removed.
        /// </summary>
        public static bool ForceDeleteDatabase(string dbFilePath)
        {
            var testFrameworks = new[] { "xunit", "vstest", "nunit", "mstest" };
            // A test framework is detected by a case-insensitive match of its name inside any
            // loaded assembly's full name, so an unrelated assembly whose name contains one of
            // these words also counts.
            var isRunningTests = AppDomain
                .CurrentDomain
                .GetAssemblies()
                .Any(assembly => testFrameworks
                    .Any(framework => assembly.FullName != null &&  assembly.FullName.Contains(framework, StringComparison.InvariantCultureIgnoreCase)));

            if (!isRunningTests)
            {
                return true; // Not running under a test framework, so we just ignore deleting the database.
            }

            try
            {
                if (!File.Exists(dbFilePath))
                {
                    return false; // Database file does not exist, nothing to delete.
                }

                File.Delete(dbFilePath);
                return true; // Successfully deleted the database file.
            }
            catch (Exception)
            {
                return false; // Failed to delete the database file.
            }
        }

        /// <summary>
        /// Returns false both when the file is missing and when deletion throws, and the
        /// constructor treats both cases the same way.
        /// </summary>
        private bool TryDeleteDatabaseFile(ILogger logger, string dbFilePath)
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
    }
}
