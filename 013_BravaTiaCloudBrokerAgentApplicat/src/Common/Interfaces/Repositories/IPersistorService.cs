/*
 * Declares the storage contract the application layer uses for its persisted records. It is split
 * into sections, and each section pairs lookups by int id with add, update and delete calls.
 * Credentials and commands can also be fetched or removed by PluginType. Tenant lists can also be
 * reached through a credential id, which ties those records to credentials. No member returns a
 * Task, and Initialize takes a file name.
 */
using BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;

/// <summary>
/// Synchronous store for credentials, agent IDs, hub receivers, commands, protected data lengths
/// and tenant lists.
/// </summary>
public interface IPersistorService
{
    /// <summary>
    /// Takes no filter; the section-wide clears DeleteALLCommand and RemoveALLBrokerHubReceiver
    /// also return an int.
    /// </summary>
    int DeleteALL();
    
    // credentials
    IEnumerable<PluginRecordDto> GetNumberOfCredentials();
    Credential GetCredentialById(int id);
    List<Credential> GetCredentialsByPlugin(PluginType plugin);
    /// <summary>
    /// Takes no customer argument, although AddCredential stores a customer name with each
    /// credential, so the caller does not choose which customer is matched here.
    /// </summary>
    List<Credential> GetCredentialsByCustomer();
    void AddCredential(Credential cred, string customerName);
    void UpdateCredentialById(int id, Credential cred);
    /// <summary>
    /// Changes one credential's scan status by id without passing the whole entity, as
    /// UpdateCredentialById does; UpdateCredentialLacEnable does the same for the LAC flag.
    /// </summary>
    void UpdateCredentialStatus(int id, ScanStatus status);
    bool DeleteCredentialById(int id);
    int DeleteCredentialsByPlugin(PluginType plugin);
    List<Credential> GetAllCredentials();
    void UpdateCredentialLacEnable(int id, bool statusLac);

    void Initialize(string dbFileName);
    
    //CloudBrokerAgent ID
    CloudBrokerAgentID GetCloudBrokerAgentIDById(int id);
    List<CloudBrokerAgentID> GetCloudBrokerAgentID();
    void AddCloudBrokerAgentID(CloudBrokerAgentID cred);
    bool DeleteCloudBrokerAgentIDById(int Id);
    // brokerhub receiver 
    BrokerHubReceiver GetBrokerHubReceiverById(int brokerhubReceiverId);
    List<BrokerHubReceiver>  GetBrokerHubReceivers();
    BrokerHubReceiver GetBrokerHubReceiverByData(BrokerHubReceiverDto brokerHubReceiverDto);
    bool RemoveBrokerHubReceiver(int brokerhubReceiverId);
    /// <summary>
    /// The Chrome debug getter and setter take no receiver id, so the flag is one setting for the
    /// store rather than one per receiver.
    /// </summary>
    bool UpdateChromeDebug(bool enable);
    bool GetChromeDebug();
    BrokerHubReceiver AddInsertBrokerHubReceiver(BrokerHubReceiver cred);    
    bool DeleteBrokerHubReceiver(int id);    
    void UpdateBrokerHubReceiver(int brokerhubReceiverId, BrokerHubReceiver brokerHubReceiver);
    int RemoveALLBrokerHubReceiver();
    bool IsBrokerHubReceiverPresentByData(BrokerHubReceiverDto brokerHubReceiverDto);
    bool IsBrokerHubReceiverPresentById(int brokerhubReceiverId);

    // commands
    //Command
    public int DeleteALLCommand();
    Command GetCommandById(int id);
    List<Command> GetCommandsByPlugin(PluginType plugin);
    void AddCommand(Command cred);
    void UpdateCommandById(int id, Command cred);
    bool DeleteCommandById(int id);
    int DeleteCommandsByPlugin(PluginType plugin);
    List<Command> GetAllCommands();
    List<Command> GetCommandsByCustomer();
    List<Command> GetAllNewCommands();
    
    // protectedDataLenght
    ProtectedDataLenght GetProtectedDataLenghtById(int id);
    List<ProtectedDataLenght> GetProtectedDataLenght();
    void AddUpdateProtectedDataLenght(ProtectedDataLenght protectedDataLenght);
    bool DeleteProtectedDataLenght(ProtectedDataLenght protectedDataLenght);
    bool DeleteProtectedDataLenghtById(int Id);
    
    // ListedTenantsData
    ListedTenantsData GetListedTenantsDataById(int id);
    ListedTenantsData GetListedTenantsDataByCredentialId(int credentialId);
    List<ListedTenantsData> GetListedTenantsData();
    /// <summary>
    /// Keyed by the record id, whereas the whitelist and full updates below are keyed by credential
    /// id; passing one kind of id where the other is expected reaches a different record.
    /// </summary>
    void UpdateAvailableTenantData(int id, IList<string> availableTenantData);
    void UpdateWhiteListedTenantDataByCredentialId(int credentialId, IList<string> whiteListedTenantData);
    void UpdateListedTenantsDataByCredentialId(int credentialId, ListedTenantsData listedTenantsData);
    bool DeleteListedTenantsDataByCredentialId(int credentialId); 
    void AddListedTenantsData(ListedTenantsData listedTenantsData);
}
