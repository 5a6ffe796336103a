/*
 * Body of the security-url settings call, telling which endpoint issues tokens and whether tokens
 * are needed.
 */
namespace BravaTia.CloudBrokerAgent.Infrastructure.Services.InternalServices.AuthenticationProviderService.Models;

public class SecurityUrlResponse
{
    public string? SecurityUrl { get; set; }

    public bool UseSecurity { get; set; }

    public bool IsCloudMode { get; set; }
}
