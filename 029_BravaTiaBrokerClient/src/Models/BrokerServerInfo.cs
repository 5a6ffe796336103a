/*
 * Holds one broker server's connection and formatting settings: host synonyms, host, port,
 * license-manager type, output format, time zone and culture. ToString joins the synonyms with
 * semicolons.
 */
using System.Text.Json.Serialization;

using Newtonsoft.Json;

using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models;

public class BrokerServerInfo
{
    public IList<string> HostSynonyms { get; set; } = new List<string>();
    public BrokerOutPutFormat OutputFormat { get; set; } = BrokerOutPutFormat.FLEXlm;
    public string? LmType { get; set; } = null;
    public string? ServerHost { get; set; } = null;
    public int? Port { get; set; }
    /// <summary>
    /// Both attribute sets map the property to ReadLicFile, so System.Text.Json and Newtonsoft.Json
    /// read and write the same JSON name.
    /// </summary>
    [JsonPropertyName("ReadLicFile")]
    [JsonProperty("ReadLicFile")]
    public bool? IsReadLicFile { get; set; }

    public string? Timezone { get; set; } = null;

    public string? Culture { get; set; } = null;

    public override string ToString() =>
            $"HostSynonyms = {string.Join(";", HostSynonyms)}, Culture={Culture}, OutputFormat={OutputFormat}, LmType={LmType} Port={Port}, " +
            $"ReadLicFile={IsReadLicFile}, ServerHost={ServerHost}, Timezone={Timezone}";
}
