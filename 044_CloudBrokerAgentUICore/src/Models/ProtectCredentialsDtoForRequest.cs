/*
 * Holds the same credential fields as ProtectCredentialsDto but without PluginType, so a request
 * carries no plugin type.
 */
namespace CloudBrokerAgentUI.Core.Models
{
    public record ProtectCredentialsDtoForRequest
    {
        public int Id { get; set; }

        public string? UserName { get; set; }

        public string? Password { get; set; }

        public string? AccountUrl { get; set; }
    }
}
