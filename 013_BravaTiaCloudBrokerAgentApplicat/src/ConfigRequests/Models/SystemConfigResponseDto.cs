/*
 * Carries the agent's mode and security settings back to the caller.
 */
namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Models
{
    public record SystemConfigResponseDto
    {
        public bool IsCloudMode { get; set; }
        public bool UseSecurity { get; set; }
        public string SecurityUrl { get; set; }
    }
}
