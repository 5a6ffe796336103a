using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.ValueObjects;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Interfaces;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Models;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Settings;

namespace CloudBrokerAgentUI.Core.Models
{
    /// <summary>
    /// Mapped from any ICredential; this record also implements ICredential, so instances can be
    /// passed back wherever a credential is expected.
    /// </summary>
    public record CredentialsConvertedDto : ICredential, IMapFrom<ICredential>
    {
        /// <summary>
        /// The null-forgiving default means Plugin stays null until an initializer or the mapping
        /// sets it. Not read from the agent's answer (an interface): the plug-in is rebuilt here.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IPlugin Plugin { get; init; } = default!;

        public PluginType PluginType { get; set; }
        public int CredentialId { get; set; }
        public PluginsSettings? PluginsSettings { get; set; }
        public CustomerInfo? Customer { get; set; }
        public bool IsEnabled { get; set; }
        public bool LACEnabled { get; set; }
        /// <summary>
        /// ServiceId is non-nullable but starts null; callers must assign it before use.
        /// </summary>
        public string ServiceId { get; set; } = null!;
        public bool IsSync { get; set; }
        public SampleRateOptions SampleRateOptions { get; set; }
        public bool IsProtectedCredentialStore { get; set; }
    }
}
