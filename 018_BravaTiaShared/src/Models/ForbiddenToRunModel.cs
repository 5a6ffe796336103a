/*
 * Names a process with an optional checkout message, serialized as processName and
 * checkoutMessage.
 */
using Newtonsoft.Json;

namespace BravaTia.Shared.Models;

public class ForbiddenToRunModel
{
    [JsonProperty("processName")]
    public string ProcessName { get; set; }

    [JsonProperty("checkoutMessage")]
    public string? CheckOutMessage { get; set; }
}
