using System.ComponentModel;
using BravaTia.CloudBrokerAgent.Domain.Enums;

namespace CloudBrokerAgentUI.Core.Models;

/// <summary>
/// A BrokerHub receiver as the agent's BrokerhubReceivers endpoints send and take it; the secret
/// travels encrypted. ConnectionStatus raises change events, as the settings list shows the result
/// of a connection check without a reload.
/// </summary>
public class BrokerHubReceiverDto : INotifyPropertyChanged
{
    private BrokerhubreceiverConnectionStatus _connectionStatus = BrokerhubreceiverConnectionStatus.Disabled;

    public int? Id { get; set; }
    public string Location { get; set; } = null!;
    public string ClientId { get; set; } = null!;
    public string ClientSecret { get; set; } = null!;
    public int RequestTimeoutSeconds { get; set; } = 30;
    public bool AllowBuffering { get; set; } = true;
    public int BufferSizeInMb { get; set; } = 3;

    public BrokerhubreceiverConnectionStatus ConnectionStatus
    {
        get => _connectionStatus;
        set
        {
            _connectionStatus = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConnectionStatus)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
