/*
 * Holds the address and timeout for a security-service request.
 */
namespace BravaTia.EUS.Services;

public class SecurityServiceSettingRequest
{
    public string Address { get; set; } = null!;
    public TimeSpan Timeout { get; set; }
}
