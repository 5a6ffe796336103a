/*
 * Reply to a command: the returned command id, an error flag that defaults to false, and its
 * message.
 */
namespace BravaTia.BrokerClient.Models.OtherSystemCommand.Response;

public class BrokerOtherSystemCommandResponse
{
    public string? ReturnCommandId { get; set; } = null;
    public bool IsError { get; set; } = false;
    public string? ErrorMessage { get; set; }
}
