/*
 * Pairs a command id and a tenant id with an error message; the constructor requires all three,
 * and the properties stay settable afterwards.
 */
namespace BravaTia.BrokerClient.Models;

internal class ErrorResponse
{
    public ErrorResponse(string commandId, string tenantId, string message) {
        CommandId = commandId;
        TenantId = tenantId;
        Message = message;
    }

    public string CommandId { get; set; }
    public string TenantId { get; set; }
    public string Message { get; set; }
}
