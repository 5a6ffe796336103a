/*
 * Carries one credential's description, plug-in settings and switches, and declares through IMapTo
 * that it maps onto the Credential entity.
 */
using System.Text.Json.Serialization;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace CloudBrokerAgentUI.Core.Models
{
    public record CredentialsDto : IMapTo<Credential>
    {
        /// <summary>
        /// Serialized as the enum member's name, not its number, by System.Text.Json.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public PluginType PluginType { get; set; }
        public string Description { get; set; } = null!;
        /// <summary>
        /// Typed as object so each plug-in's settings may take any JSON shape.
        /// </summary>
        public object? Credentials { get; set; }
        public bool IsRelease { get; set; }
        public bool IsEnabled { get; set; }
        public bool LACEnabled { get; set; }
        public bool LocalStorageEnabled { get; set; }
        public string sso { get; set; } = null!;
        public SampleRateOptions SampleRateOptions { get; set; }
    }
}
