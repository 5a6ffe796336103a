/*
 * Settings record for the broker hub connector, with its file and section names given as
 * constants. ClientType and Scope default to empty strings, and the request timeout defaults to 30
 * seconds.
 */
using System.ComponentModel.DataAnnotations;

namespace BravaTia.CloudBrokerAgent.Application.Common.Models.Settings.BrokerHubConnector
{
    public record BrokerHubConnectorSettings
    {
        public const string ConfigFileName = "connectorsettings.json";
        public const string SectionName = "Connector";

        public string CloudLocation { get; set; }
        public string BaseUrl { get; set; }
        public string ClientType { get; set; } = string.Empty;
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        /// <summary>
        /// DateCreated is held as a string, not a parsed date.
        /// </summary>
        public string DateCreated { get; set; }
        public string Scope { get; set; } = string.Empty;

        [Required]
        public int RequestTimeoutSeconds { get; set; } = 30;
    }
}
