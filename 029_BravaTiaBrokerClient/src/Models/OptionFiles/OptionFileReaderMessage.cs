/*
 * Carries option file data as a string array, with Crc held as text rather than the long used by
 * BrokerOptionFilesRequest. ToString renders the whole object as Newtonsoft JSON.
 */
using Newtonsoft.Json;

using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OptionFiles;

public class OptionFileReaderMessage : BaseBrokerMessage
{
    public string? Vendor { get; set; }
    public string[]? Data { get; set; }
    public int ReadInterval { get; set; }
    public string? OptionFilePath { get; set; }
    public string? OptionFileDescription { get; set; }
    public string? CrcStatus { get; set; }
    public string? Crc { get; set; }

    public string? LMType { get; set; }

    public override string ToString() => JsonConvert.SerializeObject(this);
}
