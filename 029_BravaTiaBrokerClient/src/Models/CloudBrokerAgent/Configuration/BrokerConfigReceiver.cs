namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

/// <summary>
/// One delivery target; a configuration can hold several, and IsActive marks which ones the agent
/// uses. Saas has no default and may be null when only ReceiverUrl is used.
/// </summary>
public class BrokerConfigReceiver
{
    /// <summary>
    /// SaaS Connection Object
    /// </summary>
    public BrokerConfigSaasData Saas { get; set; }
    
    /// <summary>
    /// URL For SaaS or On-Premise Connection
    /// </summary>
    public string ReceiverUrl { get; set; }

    /// <summary>
    /// Should this entry be used by the agent
    /// </summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// SSL Configuration For On-Premise connection
    /// </summary>
    public bool Ssl { get; set; }

    /// <summary>
    /// Whether to enable buffering when agent doesn't have
    /// a connection with the BravaTia server
    /// </summary>
    public bool ActivateBuffering { get; set; }

    /// <summary>
    /// Does the buffer compress itself
    /// </summary>
    public bool Compressed { get; set; }

    /// <summary>
    /// Maximum number of messages in buffer if buffering is enabled.
    /// On Purge the first records by date is removed
    /// </summary>
    public int MaxNumberOfMessagesInBuffer { get; set; }

    /// <summary>
    /// Maximum buffer file size if buffering is enabled.
    /// On Purge the first records by date is removed
    /// </summary>
    public int MaxBufferFileSizeKb { get; set; }

    /// <summary>
    /// How much to wait for reply from the server
    /// </summary>
    public int SendingTimeOut { get; set; }

    /// <summary>
    /// EntryId has no default and is not set by this type; callers must supply it.
    /// </summary>
    public string EntryId { get; set; }
}
