using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

/// <summary>
/// Synchronous store for credentials, agent IDs, hub receivers, commands, protected data lengths
/// and tenant lists. Members ending in Async still return plain values, not tasks, so callers do
/// not await them.
/// </summary>
public interface IPersistorService
{
    int DeleteALL();
    
    // credentials
    IEnumerable<PluginRecordDto> GetNumberOfCredentialsAsync();
    /// <summary>
    /// Looks up one credential by its stored integer id.
    /// </summary>
    Credential GetCredentialByIdAsync(int id);
    List<Credential> GetCredentialsByPluginAsync(PluginType plugin);
    List<Credential> GetCredentialsByCustomerAsync();
    /// <summary>
    /// The customer name is passed separately because the credential entity is stored under it.
    /// </summary>
    void AddCredentialAsync(Credential cred, string customerName);
    void UpdateCredentialByIdAsync(int id, Credential cred);
    /// <summary>
    /// Changes only the scan status and leaves the other credential fields as they are.
    /// </summary>
    void UpdateCredentialStatusAsync(int id, ScanStatus status);
    bool DeleteCredentialByIdAsync(int id);
    int DeleteCredentialsByPluginAsync(PluginType plugin);
    List<Credential> GetAllCredentialsAsync();
    /// <summary>
    /// Sets only the flag named statusLac on one credential.
    /// </summary>
    void UpdateCredentialLacEnableAsync(int id, bool statusLac);

    /// <summary>
    /// Takes the database file name, so it is expected to run before the other members.
    /// </summary>
    void Initialize(string dbFileName);
    
    //CloudBrokerAgent ID
    CloudBrokerAgentID GetCloudBrokerAgentIDByIdAsync(int id);
    List<CloudBrokerAgentID> GetCloudBrokerAgentID();
    void AddCloudBrokerAgentID(CloudBrokerAgentID cred);
    bool DeleteCloudBrokerAgentIDByIdAsync(int Id);
    // brokerhub receiver 
    BrokerHubReceiver GetBrokerHubReceiverByIdAsync(int brokerhubReceiverId);
    List<BrokerHubReceiver>  GetBrokerHubReceivers();
    /// <summary>
    /// Finds a receiver by its field values rather than its id, for data that has not been saved
    /// yet.
    /// </summary>
    BrokerHubReceiver GetBrokerHubReceiverByData(BrokerHubReceiverDto brokerHubReceiverDto);
    bool RemoveBrokerHubReceiver(int brokerhubReceiverId);
    /// <summary>
    /// This debug flag is stored alongside the receivers, and GetChromeDebug reads it back.
    /// </summary>
    bool UpdateChromeDebug(bool enable);
    bool GetChromeDebug();
    /// <summary>
    /// Returns the stored receiver, so callers can read the values the store assigned.
    /// </summary>
    BrokerHubReceiver AddInsertBrokerHubReceiver(BrokerHubReceiver cred);    
    bool DeleteBrokerHubReceiver(int id);    
    void UpdateBrokerHubReceiver(int brokerhubReceiverId, BrokerHubReceiver brokerHubReceiver);
    int RemoveALLBrokerHubReceiver();
    bool IsBrokerHubReceiverPresentByData(BrokerHubReceiverDto brokerHubReceiverDto);
    bool IsBrokerHubReceiverPresentById(int brokerhubReceiverId);

    // commands
    //Command
    public int DeleteALLCommand();
    Command GetCommandByIdAsync(int id);
    List<Command> GetCommandsByPluginAsync(PluginType plugin);
    void AddCommandAsync(Command cred);
    void UpdateCommandByIdAsync(int id, Command cred);
    bool DeleteCommandByIdAsync(int id);
    int DeleteCommandsByPluginAsync(PluginType plugin);
    List<Command> GetAllCommandsAsync();
    List<Command> GetCommandsByCustomerAsync();
    List<Command> GetAllNewCommandsAsync();
    
    // protectedDataLenght
    ProtectedDataLenght GetProtectedDataLenghtByIdAsync(int id);
    List<ProtectedDataLenght> GetProtectedDataLenght();
    void AddUpdateProtectedDataLenght(ProtectedDataLenght protectedDataLenght);
    bool DeleteProtectedDataLenghtAsync(ProtectedDataLenght protectedDataLenght);
    bool DeleteProtectedDataLenghtByIdAsync(int Id);
    
    // ListedTenantsData
    ListedTenantsData GetListedTenantsDataByIdAsync(int id);
    ListedTenantsData GetListedTenantsDataByCredentialIdAsync(int credentialId);
    List<ListedTenantsData> GetListedTenantsData();
    /// <summary>
    /// Keyed by the record id, while the whitelist update below is keyed by credential id.
    /// </summary>
    void UpdateAvailableTenantData(int id, IList<string> availableTenantData);
    /// <summary>
    /// Replaces only the whitelisted tenant list for the credential and keeps the available list.
    /// </summary>
    void UpdateWhiteListedTenantDataByCredentialId(int credentialId, IList<string> whiteListedTenantData);
    void UpdateListedTenantsDataByCredentialId(int credentialId, ListedTenantsData listedTenantsData);
    bool DeleteListedTenantsDataByCredentialId(int credentialId); 
    void AddListedTenantsData(ListedTenantsData listedTenantsData);
}
