/*
 * Describes a command for a broker: target port, server, license server and vendor, request times,
 * and command data as a list of string dictionaries. The two addCommandData overloads create the
 * list on first use and append each payload's ToDictionary form. ToString gives Newtonsoft JSON.
 */
using Newtonsoft.Json;

namespace BravaTia.BrokerClient.Models.Command;

public class BrokerCommandRequest
{
    public int? Port { get; set; }
    public string ServerName { get; set; }
    public int? LicenseServerID { get; set; }
    public string Id { get; set; }
    public string Vendor { get; set; }
    public string Name { get; set; }
    public int Key { get; set; }
    public List<Dictionary<string, string>> CommandData { get; set; }
    public DateTime  RequestTimeUtc { get; set; }
    public DateTime  RequestTime { get; set; }
    public override string ToString() => JsonConvert.SerializeObject(this);

    public void addCommandData(BrokerCommandData brokerCommandData)
    {
        if (CommandData == null)
        {
            CommandData = new List<Dictionary<string, string>>();
        }
       
        // A null payload adds nothing but still leaves CommandData as an empty list rather than
        // null.
        if (brokerCommandData != null)
        {
            CommandData.Add(brokerCommandData.ToDictionary());
        }
    }
    
    public void addCommandData(LicenseRemoveBrokerCommandData brokerCommandData)
    {
        if (CommandData == null)
        {
            CommandData = new List<Dictionary<string, string>>();
        }
       
        // A null payload adds nothing but still leaves CommandData as an empty list rather than
        // null.
        if (brokerCommandData != null)
        {
            CommandData.Add(brokerCommandData.ToDictionary());
        }
    }
}
