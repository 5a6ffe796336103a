/*
 * Pairs a vendor name with the option-file settings used for it.
 */
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;


namespace BravaTia.BrokerClient.Models.CloudBrokerAgent.Configuration;

public class BrokerConfigVendor
{
    public string Vendor { get; set; }

    public BrokerConfigOptionFile OptionFile { get; set; }
}
