/*
 * Settings for a receiver URL: an active flag, buffer limits in message count and kilobytes, and a
 * sending timeout.
 */
using BravaTia.BrokerClient.Models.AIProxy.Asset;
using BravaTia.BrokerClient.Models.AIProxy.Enums;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.AIProxy.Configuration;
public class BrokerHubReceiver
{
    public bool IsActive { get; set; }
    public int MaxNumberOfMessagesInBuffer { get; set; }
    public int MaxBufferFileSizeKb { get; set; }
    public int SendingTimeOut { get; set; }
    public string ReceiverUrl { get; set; } = string.Empty;
}
