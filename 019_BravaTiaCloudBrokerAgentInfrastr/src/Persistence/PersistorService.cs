/*
 * Wraps a CloudBrokerDatabase so the application layer can read and write credentials, agent ids,
 * hub receivers, commands, protected data lengths, listed tenant data and the Chrome debug flag.
 * Initialize has to run before any other member, because it creates the database object that every
 * other method calls. Most methods pass their arguments straight to the database. Inserts first
 * stamp CreatedOn and UpdatedOn with the current UTC time. GetNumberOfCredentials does the most
 * work: it folds the stored credentials into one summary row per plugin type and then chooses
 * which scan status each row shows.
 */
using AutoMapper;
using Serilog;
using BravaTia.CloudBrokerAgent.Application.Common.Exceptions;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;

namespace BravaTia.CloudBrokerAgent.Infrastructure.Persistence;

public class PersistorService : IPersistorService
{
    /// <summary>
    /// Used only in GetNumberOfCredentials, to turn a credential's ScanStatus into a ScanStatusDto.
    /// </summary>
    private readonly IMapper _mapper;

    /// <summary>
    /// Stays null until Initialize runs or a caller assigns it through the public setter; until
    /// then every forwarding method would fail with a null reference.
    /// </summary>
    public CloudBrokerDatabase cloudBrokerDatabase { get; set; }

    /// <summary>
    /// The same logger instance is handed to the CloudBrokerDatabase created in Initialize.
    /// </summary>
    private ILogger Logger { get; }

    public PersistorService(ILogger logger, IMapper mapper)
    {
        Logger = logger;
        _mapper = mapper;
    }

    /// <summary>
    /// Each call builds a new CloudBrokerDatabase for the given file name and replaces the previous
    /// instance, so later calls use the latest file.
    /// </summary>
    public void Initialize(string dbFileName)
    {
        Logger.Information("Initializing PersistorService with database: {DbFileName}", dbFileName);
        cloudBrokerDatabase = new CloudBrokerDatabase(Logger, dbFileName);
    }

    /// <summary>
    /// Returns the count reported by RemoveALLCredential.
    /// </summary>
    public int DeleteALL()
    {
        return cloudBrokerDatabase.RemoveALLCredential();
    }

    /// <summary>
    /// Builds the plugin list in two passes over the same credentials: first one DTO per plugin
    /// type, then a scan status and release flag for each DTO.
    /// </summary>
    public IEnumerable<PluginRecordDto> GetNumberOfCredentials()
    {
        try
        {
            // One group per distinct PluginType value, so duplicate credentials for a plugin
            // collapse into a single row. The group's first credential supplies the per-credential
            // fields such as Id, LACEnabled, LocalStorageEnabled and SSO.
            var pluginRecordDto = cloudBrokerDatabase.GetCredential()
                .GroupBy(x => x.PluginType)
                .Select(group =>
                {
                    var pluginTypeEnum = (PluginType)group.Key;
                    var credential = group.ToList()
                                        .First(); 
                    var credentialCount = group.ToList().Count;  

                    var pluginName = PluginOptionAttribute.GetPluginName(pluginTypeEnum);
                    // The count appears in the display name only when a plugin has more than one
                    // credential. For example, three credentials give "Name(3)", while one gives
                    // just "Name".
                    var pluginDisplayName = credentialCount > 1
                                            ? $"{pluginName}({credentialCount})"
                                            : pluginName;                                    

                    var id = credential.Id;
                    // When the first credential has no SampleRateOptions, ??= fills them from the
                    // plugin's job details. This also writes the default into that in-memory
                    // credential object.
                    var sampleRateOptions = credential.SampleRateOptions ??= PluginOptionAttribute.GetJobDetails(pluginTypeEnum).SampleRateOptions;
                    // In the SSO dropdown argument, only AutodeskCloud with SSO available gets
                    // real options, from AutodeskAuthFactory. Every other plugin gets an empty
                    // options array.
                    return new PluginRecordDto(
                        pluginName,
                        pluginDisplayName,
                        pluginTypeEnum.ToString(),
                        credentialCount,
                        (int)pluginTypeEnum,
                        credential.LACEnabled,
                        PluginOptionAttribute.IsLACAvailable(pluginTypeEnum),
                        PluginOptionAttribute.IsLocalStorageAllowed(pluginTypeEnum),
                        credential.LocalStorageEnabled,
                        PluginOptionAttribute.IsAccountUrlAvailable(pluginTypeEnum),
                        PluginOptionAttribute.IsSSOAvailable(pluginTypeEnum),
                        credential.SSO,
                        PluginOptionAttribute.GetPluginURL(pluginTypeEnum),
                        true,
                        PluginOptionAttribute.IsProtectedCredentialAvailable(pluginTypeEnum),
                        id,
                        credential.SampleRateOptions = sampleRateOptions,
                        PluginOptionAttribute.IsSSOAvailable(pluginTypeEnum) ? pluginTypeEnum == PluginType.AutodeskCloud ? new SSODorpDownDto()
                        {
                            Options = AutodeskAuthFactory.GetAvailableAuthMethods(),
                        } : new SSODorpDownDto()
                        {
                            Options = Array.Empty<Tuple<string, string>>()
                        } : new SSODorpDownDto()
                        {
                            Options = Array.Empty<Tuple<string, string>>()
                        }
                       )
                    {
                        
                    };


                })
                .ToList();

            // Position counter into pluginRecordDTO. It stays aligned with the foreach because
            // both lists hold the same DTOs in the same order.
            int i = 0;

            var pluginRecordDTO = new List<PluginRecordDto>();

            // The spread copies the grouped DTOs into a new list. The elements are the same
            // objects, so setting Status through either list changes the same DTO.
            pluginRecordDTO = [.. pluginRecordDTO, .. pluginRecordDto];

            foreach (var item in pluginRecordDto)
            {
                // Reloads the stored credentials for this row by item.Key to judge their scan
                // statuses.
                var credentialWithPluginKey = cloudBrokerDatabase.GetCredentialbyPlugIntype(item.Key);
                // Counts credentials whose status is Disabled or DefaultExceptionScan.
                var exceptionCount = credentialWithPluginKey.Count(x => x.ScanStatus.Status is SyncStatus.Disabled or SyncStatus.DefaultExceptionScan);
                // This branch runs when every credential for the plugin is Disabled or
                // DefaultExceptionScan.
                if (credentialWithPluginKey.Count == exceptionCount)
                {
                    // The pattern "is not Exception or Disabled" matches any status except
                    // Exception. Here all statuses are Disabled or DefaultExceptionScan, so it
                    // picks the first credential. For example, [Disabled, DefaultExceptionScan]
                    // shows Disabled.
                    pluginRecordDTO.ElementAt(i).Status = _mapper.Map<ScanStatusDto>(credentialWithPluginKey.FirstOrDefault(x => x.ScanStatus.Status is not SyncStatus.Exception or SyncStatus.Disabled).ScanStatus);
                    pluginRecordDTO.ElementAt(i).IsRelease = credentialWithPluginKey.FirstOrDefault().IsRelease;
                }
                else if (credentialWithPluginKey.Any(x => x.ScanStatus.Status != SyncStatus.Exception && x.ScanStatus.Status != SyncStatus.Disabled && x.ScanStatus.Status != SyncStatus.DefaultExceptionScan))
                {
                    // Shows the status of the first credential that passed the check above. For
                    // example, [Exception, a running status] shows the running status.
                    pluginRecordDTO.ElementAt(i).Status = _mapper.Map<ScanStatusDto>(credentialWithPluginKey.FirstOrDefault(x => x.ScanStatus.Status != SyncStatus.Exception && x.ScanStatus.Status != SyncStatus.Disabled && x.ScanStatus.Status != SyncStatus.DefaultExceptionScan).ScanStatus);
                    pluginRecordDTO.ElementAt(i).IsRelease = credentialWithPluginKey.FirstOrDefault().IsRelease;
                }
                else
                {
                    // The remaining mixes contain an Exception and no other active status, so the
                    // first Exception is shown. For example, [Disabled, Exception] gives a count
                    // of 1 against 2 credentials, no active status, and the row shows Exception.
                    pluginRecordDTO.ElementAt(i).Status = _mapper.Map<ScanStatusDto>(credentialWithPluginKey.FirstOrDefault(x => x.ScanStatus.Status == SyncStatus.Exception).ScanStatus);
                    // In all three branches, IsRelease comes from the first stored credential for
                    // the plugin, not from the one whose status was chosen.
                    pluginRecordDTO.ElementAt(i).IsRelease = credentialWithPluginKey.FirstOrDefault().IsRelease;
                }
                i++;
            }
            return pluginRecordDTO;
        }
        catch (Exception ex)
        {
            // Any exception from either pass, such as a missing match inside a lookup, is rethrown
            // as NotFoundException with the original exception kept as the inner exception.
            throw new NotFoundException("No Data Found", ex);
        }
    }

    /// <summary>
    /// Get credential by id from local databse
    /// </summary>
    public Credential GetCredentialById(int id)
    {
        return cloudBrokerDatabase.GetCredentialById(id);
    }

    /// <summary>
    /// Get credential by plugin from local database
    /// </summary>
    public List<Credential> GetCredentialsByPlugin(PluginType plugin)
    {
        return cloudBrokerDatabase.GetCredentialbyPlugIntype((int)plugin);
    }

    /// <summary>
    /// Add credential in local database
    /// </summary>
    public void AddCredential(Credential cred, string customerName)
    {
        // Both timestamps are taken separately from DateTime.UtcNow, so CreatedOn can be a tick
        // later than UpdatedOn.
        cred.UpdatedOn = DateTime.UtcNow;
        cred.CreatedOn = DateTime.UtcNow;
        // The customer name is set on the entity itself before it is stored.
        cred.Customer = customerName; ;
        cloudBrokerDatabase.InsertCredential(cred);
    }

    /// <summary>
    /// Update credential by id in local database
    /// </summary>
    public void UpdateCredentialById(int id, Credential cred)
    {
        // Forwards without touching UpdatedOn, unlike UpdateBrokerHubReceiver.
        cloudBrokerDatabase.ModifyCredential(id, cred);
    }

    /// <summary>
    /// Update credential status in local database
    /// </summary>
    public void UpdateCredentialStatus(int id, ScanStatus status)
    {
        // Replaces only the scan status of the credential with this id, through the database's
        // status-specific update.
        cloudBrokerDatabase.ModifyCredentialByStatus(id, status);
    }

    /// <summary>
    /// Delete credential by id from local database
    /// </summary>
    public bool DeleteCredentialById(int id)
    {
        return cloudBrokerDatabase.RemoveCredentialById(id);
    }

    /// <summary>
    /// Delete credentials by plugin from local database
    /// </summary>
    public int DeleteCredentialsByPlugin(PluginType plugin)
    {
        // Returns the count reported by RemoveCredentialByPlugInType for this plugin's numeric
        // value.
        return cloudBrokerDatabase.RemoveCredentialByPlugInType((int)plugin);
    }

    /// <summary>
    /// Update credential lac enabled in local database
    /// </summary>
    public void UpdateCredentialLacEnable(int id, bool statusLac)
    {
        cloudBrokerDatabase.ModifyCredentialByLAC(id, statusLac);
    }

    /// <summary>
    /// Get all credentials from local database
    /// </summary>
    public List<Credential> GetAllCredentials()
    {
        return cloudBrokerDatabase.GetCredential();
    }

    /// <summary>
    /// Get all credentials from local database by customer
    /// </summary>
    public List<Credential> GetCredentialsByCustomer()
    {
        // Returns the same list as GetAllCredentials.
        return cloudBrokerDatabase.GetCredential();
    }

    public CloudBrokerAgentID GetCloudBrokerAgentIDById(int id)
    {
        return cloudBrokerDatabase.GetCloudBrokerAgentIDById(id);
    }

    public List<CloudBrokerAgentID> GetCloudBrokerAgentID()
    {
        return cloudBrokerDatabase.GetCloudBrokerAgentID();
    }

    public void AddCloudBrokerAgentID(CloudBrokerAgentID cred)
    {
        // Stamps UTC creation and update times before the insert, the same as for credentials and
        // commands.
        cred.UpdatedOn = DateTime.UtcNow;
        cred.CreatedOn = DateTime.UtcNow;

        cloudBrokerDatabase.InsertCloudBrokerAgentID(cred);
    }

    public bool DeleteCloudBrokerAgentIDById(int Id)
    {
        // Returns the result of RemoveCloudBrokerAgentID unchanged.
        return cloudBrokerDatabase.RemoveCloudBrokerAgentID(Id);
    }


    #region Receiver

    /// <summary>
    /// Get BrokerHubReceiver by id from local database
    /// </summary>
    public BrokerHubReceiver GetBrokerHubReceiverById(int brokerhubReceiverId)
    {
        return cloudBrokerDatabase.GetBrokerHubReceiverById(brokerhubReceiverId);
    }

    /// <summary>
    /// Get BrokerHubReceivers from local database
    /// </summary>
    public List<BrokerHubReceiver> GetBrokerHubReceivers()
    {
        return cloudBrokerDatabase.GetBrokerHubReceivers();
    }

    public bool RemoveBrokerHubReceiver(int brokerhubReceiverId)
    {
        // Forwards to RemoveBrokerHubReceiver, a different database method from the one
        // DeleteBrokerHubReceiver calls.
        return cloudBrokerDatabase.RemoveBrokerHubReceiver(brokerhubReceiverId);
    }


    /// <summary>
    /// Add or Insert BrokerHubReceiver in local database
    /// </summary>
    public BrokerHubReceiver AddInsertBrokerHubReceiver(BrokerHubReceiver cred)
    {
        cred.UpdatedOn = DateTime.UtcNow;
        cred.CreatedOn = DateTime.UtcNow;
        // Returns the receiver that InsertBrokerHubReceiver hands back, so callers should use that
        // instance rather than the argument.
        return cloudBrokerDatabase.InsertBrokerHubReceiver(cred);
    }

    /// <summary>
    /// Delete BrokerHubReceiver by id from local database
    /// </summary>
    public bool DeleteBrokerHubReceiver(int id)
    {
        return cloudBrokerDatabase.RemoveBrokerHubReceiverById(id);
    }


    /// <summary>
    /// Update BrokerHubReceiver by id in local database
    /// </summary>
    public void UpdateBrokerHubReceiver(int brokerhubReceiverId, BrokerHubReceiver brokerHubReceiver)
    {
        // Only UpdatedOn is refreshed; CreatedOn is stored as the caller passed it.
        brokerHubReceiver.UpdatedOn = DateTime.UtcNow;
        cloudBrokerDatabase.ModifyBrokerHubReceiver(brokerhubReceiverId, brokerHubReceiver);
    }

    public int RemoveALLBrokerHubReceiver()
    {
        // Returns the count reported by RemoveALLBrokerHubReceiver.
        return cloudBrokerDatabase.RemoveALLBrokerHubReceiver();
    }


    /// <summary>
    /// The stored receiver with the same location, client id and secret.
    /// </summary>
    public BrokerHubReceiver GetBrokerHubReceiverByData(BrokerHubReceiverDto brokerHubReceiverDto)
    {
        // Matching uses exact string equality on all three fields. First throws
        // InvalidOperationException when no receiver matches, so callers can check
        // IsBrokerHubReceiverPresentByData beforehand.
        return cloudBrokerDatabase.GetBrokerHubReceivers().First(x => x.ClientId == brokerHubReceiverDto.ClientId &&
            x.ClientSecret == brokerHubReceiverDto.ClientSecret && x.Location == brokerHubReceiverDto.Location);
    }

    /// <summary>
    /// Check BrokerHubReceiver present by data from local database.
    /// </summary>
    public bool IsBrokerHubReceiverPresentByData(BrokerHubReceiverDto brokerHubReceiverDto)
    {
        // Uses the CheckBrokerHubReceiver overload that takes the DTO; the id overload below is a
        // separate call.
        return cloudBrokerDatabase.CheckBrokerHubReceiver(brokerHubReceiverDto);

    }

    /// <summary>
    /// Check BrokerHubReceiver present by Id from local database.
    /// </summary>
    public bool IsBrokerHubReceiverPresentById(int brokerhubReceiverId)
    {
        return cloudBrokerDatabase.CheckBrokerHubReceiver(brokerhubReceiverId);
    }

    #endregion

    #region Commands

    /// <summary>
    /// Delete all commands from local database
    /// </summary>
    public int DeleteALLCommand()
    {
        // Returns the count reported by RemoveALLCommand.
        return cloudBrokerDatabase.RemoveALLCommand();
    }

    /// <summary>
    /// Get command by id from local databse
    /// </summary>
    public Command GetCommandById(int id)
    {
        return cloudBrokerDatabase.GetCommandById(id);
    }

    /// <summary>
    /// Get commands by plugin from local database
    /// </summary>
    public List<Command> GetCommandsByPlugin(PluginType plugin)
    {
        return cloudBrokerDatabase.GetCommandbyPlugIntype((int)plugin);
    }

    /// <summary>
    /// Add command in local database
    /// </summary>
    public void AddCommand(Command cred)
    {
        cred.UpdatedOn = DateTime.UtcNow;
        cred.CreatedOn = DateTime.UtcNow;
        // Stored with the caller's SendStatus, so a command only appears in GetAllNewCommands if
        // it arrives Pending.
        cloudBrokerDatabase.InsertCommand(cred);
    }

    /// <summary>
    /// Update command by id in local database
    /// </summary>
    public void UpdateCommandById(int id, Command cred)
    {
        // Forwards without touching UpdatedOn.
        cloudBrokerDatabase.ModifyCommand(id, cred);
    }

    /// <summary>
    /// Delete command by id from local database
    /// </summary>
    public bool DeleteCommandById(int id)
    {
        return cloudBrokerDatabase.RemoveCommandById(id);
    }

    /// <summary>
    /// Delete commands by plugin from local database
    /// </summary>
    public int DeleteCommandsByPlugin(PluginType plugin)
    {
        return cloudBrokerDatabase.RemoveCommandByPlugInType((int)plugin);
    }

    /// <summary>
    /// Get all commands from local database
    /// </summary>
    public List<Command> GetAllCommands()
    {
        return cloudBrokerDatabase.GetCommand();
    }

    /// <summary>
    /// Get all pending commands from local database, oldest first
    /// </summary>
    public List<Command> GetAllNewCommands()
    {
        // Reads every stored command and filters it in memory.
        var allCommands = cloudBrokerDatabase.GetCommand();
        var newCommands = new List<Command>();
        // OrderBy is stable, so commands with equal CreatedOn keep their stored order. When
        // nothing is pending, an empty list is returned.
        newCommands.AddRange([.. allCommands.Where(x => x.SendStatus == ExecutionStatus.Pending).OrderBy(x => x.CreatedOn)]);
        return newCommands;
    }

    /// <summary>
    /// Get all commands from local database by customer
    /// </summary>
    public List<Command> GetCommandsByCustomer()
    {
        // Returns the same list as GetAllCommands.
        return cloudBrokerDatabase.GetCommand();
    }

    #endregion

    #region [ProtectedDataLenght]
    public ProtectedDataLenght GetProtectedDataLenghtById(int id)
    {
        return cloudBrokerDatabase.GetProtectedDataLenght(id);
    }

    public List<ProtectedDataLenght> GetProtectedDataLenght()
    {
        return cloudBrokerDatabase.GetProtectedDataLengh();
    }

    /// <summary>
    /// Upserts by Id: an existing record is modified, otherwise a new one is inserted. A null
    /// argument does nothing.
    /// </summary>
    public void AddUpdateProtectedDataLenght(ProtectedDataLenght protectedDataLenght)
    {
        if (protectedDataLenght != null)
        {
            if (cloudBrokerDatabase.CheckProtectedDataLengh(protectedDataLenght.Id))
            {
                // On update only UpdatedOn is refreshed, so the stored CreatedOn is kept.
                protectedDataLenght.UpdatedOn = DateTime.UtcNow;
                cloudBrokerDatabase.ModifyProtectedDataLengh(protectedDataLenght.Id, protectedDataLenght);
            }
            else
            {
                // On insert both timestamps are set to the current UTC time.
                protectedDataLenght.UpdatedOn = DateTime.UtcNow;
                protectedDataLenght.CreatedOn = DateTime.UtcNow;
                cloudBrokerDatabase.InsertProtectedDataLenght(protectedDataLenght);
            }
        }
    }

    public bool DeleteProtectedDataLenght(ProtectedDataLenght protectedDataLenght)
    {
        // Removes by the whole object, while DeleteProtectedDataLenghtById removes by id.
        return cloudBrokerDatabase.RemoveProtectedDataLenght(protectedDataLenght);
    }

    public bool DeleteProtectedDataLenghtById(int Id)
    {
        return cloudBrokerDatabase.RemoveProtectedDataLenghtById(Id);
    }

    #endregion

    #region ListedTenantsData
    public ListedTenantsData GetListedTenantsDataById(int id)
    {
        return cloudBrokerDatabase.GetListedTenantsDataById(id);
    }

    /// <summary>
    /// Looks up by the owning credential's id, not by the record's own id as
    /// GetListedTenantsDataById does.
    /// </summary>
    public ListedTenantsData GetListedTenantsDataByCredentialId(int credentialId)
    {
        return cloudBrokerDatabase.GetListedTenantsDataByCredentialId(credentialId);
    }

    public List<ListedTenantsData> GetListedTenantsData()
    {
        return cloudBrokerDatabase.GetListedTenantsData();
    }

    public void UpdateAvailableTenantData(int id, IList<string> availableTenantData)
    {
        // Keyed by the record id, whereas the whitelist and full-record updates below are keyed by
        // credential id.
        cloudBrokerDatabase.UpdateAvailableTenantData(id, availableTenantData);
    }


    public void UpdateWhiteListedTenantDataByCredentialId(int credentialId, IList<string> whiteListedTenantData)
    {
        cloudBrokerDatabase.UpdateWhiteListedTenantDataByCredentialId(credentialId, whiteListedTenantData);
    }

    public void UpdateListedTenantsDataByCredentialId(int credentialId, ListedTenantsData listedTenantsData)
    {
        // Replaces the whole tenant record of the credential, not just one of its lists.
        cloudBrokerDatabase.UpdateListedTenantsDataByCredentialId(credentialId, listedTenantsData);
    }


    public bool DeleteListedTenantsDataByCredentialId(int credentialId)
    {
        // Returns the database's result for the removal.
        return cloudBrokerDatabase.DeleteListedTenantsDataByCredentialId(credentialId);
    }

    public void AddListedTenantsData(ListedTenantsData listedTenantsData)
    {
        // Unlike the other inserts, no timestamps are set here.
        cloudBrokerDatabase.AddListedTenantsData(listedTenantsData);
    }


    #endregion
    #region MyRegion

    /// <summary>
    /// Returns the DebugEnable value of the record returned by ModifyChromeDebug, not the
    /// enable argument.
    /// </summary>
    public bool UpdateChromeDebug(bool enable)
    {
        return cloudBrokerDatabase.ModifyChromeDebug(enable).DebugEnable;
    }

    public bool GetChromeDebug()
    {
        // The result is null when no debug record is stored.
        var debug = cloudBrokerDatabase.GetChromeDebug();
        if(debug != null)
        {
            return debug.DebugEnable;
        }
        else
        {
            // With no stored record, Chrome debugging is reported as off.
            return false;
        }
    }

    #endregion 
}
