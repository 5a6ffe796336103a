/*
 * Extends the base request with an option file's path, description, numeric CRC and CRC status,
 * plus server host, port, vendor, read interval, output format, LM type and optional raw Data
 * text.
 */
using BravaTia.BrokerClient.Models.Enums;

namespace BravaTia.BrokerClient.Models.OptionFiles;

public class BrokerOptionFilesRequest : BaseBrokerRequest
{
    public bool? AfterRestart { get; set; }
    public long Crc { get; set; }
    public string? CrcStatus { get; set; }
    public string? OptionFileDescription { get; set; }
    public string? OptionFilePath { get; set; }
    public int Port { get; set; }
    public int ReadInterval { get; set; }
    public string? ServerHost { get; set; }
    public string? Vendor { get; set; }
    public string? Data { get; set; }
    public BrokerOutPutFormat? OutputFormat { get; set; }
    public string? LmType { get; set; }
}
