/*
 * Pairs a process Guid string with raw screenshot bytes; Newtonsoft.Json writes the byte array as
 * a Base64 string.
 */
using Newtonsoft.Json;

namespace BravaTia.Shared.Models;

public class ReleasedProcessScreenshot
{
    [JsonProperty("processGuid")]
    public string ProcessGuid { get; set; }

    [JsonProperty("screenshot")]
    public byte[] Screenshot { get; set; }

    public ReleasedProcessScreenshot(string processGuid, byte[] screenshot)
    {
        ProcessGuid = processGuid;
        Screenshot = screenshot;
    }
}
