/*
 * MappingFrom registers on the given AutoMapper profile how a stored Credential entity fills this
 * record, turning its credential JSON text into a dynamic object whose members are the JSON's
 * keys.
 */
using AutoMapper;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Helpers.Extensions.MappingExtension;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;

namespace CloudBrokerAgentUI.Core.Models
{
    public record ExtendedCredentialsDto : IMapFrom<BravaTia.CloudBrokerAgent.Domain.Entities.Credential>
    {
        public PluginType PluginType { get; set; }

        public string Description { get; set; } = null!;

        public object? Credentials { get; set; }
        public bool IsRelease { get; set; }
        public bool IsEnabled { get; set; }
        public bool LACEnabled { get; set; }

        public int CredentialId { get; set; }
        public DateTime? LastSuccessfulRequestTime { get; set; }
        public bool IsLogScreenshotEnable { get; set; }

        /// <summary>
        /// Id becomes CredentialId and the stored Credentials JSON an ExpandoObject (empty when no
        /// JSON is stored); the rest map by matching names.
        /// </summary>
        public void MappingFrom(Profile profile)
        {
            // Only text starting with '{' is parsed, so a JSON array or text with leading
            // whitespace also maps to an empty object; for example {"region":"eu"} yields an
            // object with one member, region, set to "eu".
            profile.CreateMap<BravaTia.CloudBrokerAgent.Domain.Entities.Credential, ExtendedCredentialsDto>()
                .ForMember(x => x.CredentialId, cfg => cfg.MapFrom(x => x.Id))
                .ForMember(x => x.Credentials, x=>x.MapFrom(y => Newtonsoft.Json.JsonConvert.DeserializeObject<System.Dynamic.ExpandoObject>(y.Credentials.StartsWith('{') ? y.Credentials : "{}")));
        }
    }
}
